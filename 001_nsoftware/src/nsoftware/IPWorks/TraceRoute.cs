using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Threading;
using System.Resources;
using System.Text;
using System.Security.Cryptography;


using CertificateTools;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Component wrapper around a TraceRouter core. Each public member forwards to the core and
	/// rethrows NativeException as IPWorksException tagged "TraceRoute". Methods run the runtime
	/// key check first; property accessors do not.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnHopResolved")]
	[LicenseProviderAttribute(typeof(TraceRouteExtraValues))]
	public class TraceRoute : System.ComponentModel.Component, ITraceRouteListener {
		private TraceRouter obj;
		/// <summary>
		/// Handed to the core at construction. InvokeEvent also locks it while a marshalled handler
		/// runs.
		/// </summary>
		private object syncObj;
		private string rtk;
		/// <summary>
		/// Set only after CheckRuntimeKey returns, so a failed check is repeated on the next call.
		/// </summary>
		private bool rtk_pass;
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// Any exception while probing counts as no context, which sends the constructor down the
		/// plain Validate path.
		/// </summary>
		private static object GetHttpContext(){
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase(){
			return null;
		}

		private License lob;

		private System.Threading.SynchronizationContext invoker;

		public TraceRoute() : this(null, null) { }

		public TraceRoute(string rtk) : this(null, rtk) { }

		public TraceRoute(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// License handling takes one of three paths. An explicit key is checked at once. Under an
		/// HTTP context in runtime mode, validation runs under a temporary RuntimeLicenseContext.
		/// Otherwise the license returned by Validate is kept in lob until disposal.
		/// </summary>
		public TraceRoute(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				// Added before the core is built, so the container owns this instance even if the
				// core setup below fails.
				container.Add(this);
			}

			try {
				syncObj = new Object();
				obj = new TraceRouter(this, syncObj);

				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");

				// These values must match the DefaultValue attributes on HopLimit, HopTimeout,
				// ResolveNames and Timeout. If they differ, the designer treats the defaults as
				// changed and serializes them.
				obj.SetMaxTtl(64);
				obj.SetTimeoutUnits(10);
				obj.SetResolveNames(false);
				obj.SetTimeout(60);
			}
			catch (NativeException _e) {
			
			}

			/* Register the runtime key if provided */
			if(rtk != null) {
				// An explicit key skips LicenseManager validation, so lob stays null on this path.
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				/* If we are in ASP.NET, check if the LC mode is runtime. If so do nothing, assume RTKey was 
				 set in the .config file. */
				lock (typeof(System.ComponentModel.LicenseManager)) {

					// The caller's context is saved and restored in finally, so the swap never
					// outlives this block, even when Validate throws.
					System.ComponentModel.LicenseContext current = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Set before LockContext. Once the context is locked, assigning
						// CurrentContext throws until UnlockContext is called with the same key
						// object.
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(TraceRoute), this);
					} catch (System.Exception e) {
						// Returning here leaves lob null. The finally block still restores the
						// context before the constructor exits.
						return;
					} finally {
						// Unlock must come before the restore below, because the context cannot be
						// reassigned while it is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = current;
					}
				}
			}
			else {
				// The returned license is held so MyDispose can release it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(TraceRoute), this);
			}
		}

		[ParenthesizePropertyName(true)]
		[System.ComponentModel.Editor("nsoftware.IPWorks.AboutTraceRouteTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.DefaultValue("IPWorks 2026 - www.vendor.example")]
		public string About {
			// Fixed value. The setter ignores input, so designer-serialized values have no effect.
			// The build number must stay in step with SetBuildNumber and the BuildInfo config
			// reply.
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		[System.ComponentModel.Category("TraceRoute")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// An empty key counts as unset and triggers a fresh lookup.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int pk = 0;
					// A derived key is cached in rtk. If the lookup fails, rtk is unchanged and
					// the getter returns an empty string rather than null.
					rtk = LicenseHelper.GetRuntimeKey(48, typeof(TraceRoute), ref pk);
				}
				catch (System.Exception e) { }
				return rtk ?? "";
			}
			set {
				// Null and empty input are ignored, so neither can clear a key. The value "-" is
				// the only way to reset rtk to null.
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

		private void RTKCheck() {
			if (!rtk_pass) {
				// Throws if the key is rejected. Callers let that propagate before touching the
				// core.
				LicenseHelper.CheckRuntimeKey(48, typeof(TraceRoute), rtk);
				rtk_pass = true;
			}
		}

		private void MyDispose() {
			if (lob != null) {
				// Nulled after disposal so a second Dispose call does not release the license
				// twice.
				lob.Dispose();
				lob = null;
			}
			obj?.Dispose();
		}

		protected override void Dispose(bool disposing) {
			// base.Dispose runs in finally, so container removal and the Disposed event still
			// happen if releasing the core throws.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		#region Events ====================

		public delegate void OnErrorHandler(object sender, TraceRouteErrorEventArgs e);
		[System.ComponentModel.Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		///  Used to fire the OnError event. Intended for internal use by derived classes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Event args are built only when a handler is attached.
			if (OnError != null) {
				TraceRouteErrorEventArgs e = new TraceRouteErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				// Handlers run inline on the firing thread unless invoker holds a different
				// synchronization context.
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					InvokeEvent(OnError, e);
				else
					OnError(this, e);
				}
				catch (Exception ex) {
					// Handler exceptions are wrapped with code -1 and handed to the core instead
					// of escaping into it. Unlike Hop and HopResolved, they are not sent to
					// OnError again, because that is the handler that just failed.
					NativeException ex2 = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(ex2); // propagate the exception to library so it can be id-ed
				}
			}	
		}

		public delegate void OnHopHandler(object sender, TraceRouteHopEventArgs e);
		[System.ComponentModel.Description("This event is fired for each hop in the trace to the RemoteHost .")]
		public event OnHopHandler OnHop;

		/// <summary>
		///  Used to fire the OnHop event. Intended for internal use by derived classes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHop(int hopNumber, string hostAddress, int duration) {
			if (OnHop != null) {
				TraceRouteHopEventArgs e = new TraceRouteHopEventArgs();
				e.Charset = obj.GetCharset();
				e._HopNumber = hopNumber;
				e._HostAddress = hostAddress;
				e._Duration = duration;
				try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					InvokeEvent(OnHop, e);
				else
					OnHop(this, e);
				}
				catch (Exception ex) {
					NativeException ex2 = new NativeException(ex, -1, "An unhandled error occurred in the Hop event handler: " + ex.Message);
					// The failure goes first to OnError, then to the core.
					ReportEventError(ex2);
					obj.ReportError(ex2); // propagate the exception to library so it can be id-ed
				}
			}	
		}

		public delegate void OnHopResolvedHandler(object sender, TraceRouteHopResolvedEventArgs e);
		[System.ComponentModel.Description("This event is fired when the name of a hop address is found.")]
		public event OnHopResolvedHandler OnHopResolved;

		/// <summary>
		///  Used to fire the OnHopResolved event. Intended for internal use by derived classes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHopResolved(int hopNumber, int statusCode, string hopHostName) {
			if (OnHopResolved != null) {
				TraceRouteHopResolvedEventArgs e = new TraceRouteHopResolvedEventArgs();
				e.Charset = obj.GetCharset();
				e._HopNumber = hopNumber;
				e._StatusCode = statusCode;
				e._HopHostName = hopHostName;
				try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					InvokeEvent(OnHopResolved, e);
				else
					OnHopResolved(this, e);
				}
				catch (Exception ex) {
					NativeException ex2 = new NativeException(ex, -1, "An unhandled error occurred in the HopResolved event handler: " + ex.Message);
					ReportEventError(ex2);
					obj.ReportError(ex2); // propagate the exception to library so it can be id-ed
				}
			}	
		}
		#endregion
		/// <summary>
		/// Calls OnError directly on the current thread, bypassing invoker. Charset is left unset
		/// on these args.
		/// </summary>
		private void ReportEventError(NativeException ce) {
			/* If there is an exception in the base call, report the error. Cannot throw in the core without breaking
			 * the library's core behavior. This error provides diagnostic information. */
			if (this.OnError != null) {
				TraceRouteErrorEventArgs e = new TraceRouteErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			get
			{
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "TraceRoute");
			}
			set
			{
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "TraceRoute");
			}
		}

		/// <summary>
		/// Posts the handler to invoker and blocks the firing thread until it has run, so events
		/// stay in step with the core. The syncObj lock is held for the whole wait.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			bool finished;
			System.Exception handlerError = null;

			lock (syncObj) {
				finished = false;

				invoker.Post((obj) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						// Set in finally so the wait loop ends even when the handler throws. The
						// exception itself is kept and rethrown after the wait.
						finished = true;
					}
					;
				}, null);

				while (!finished) {
					ThreadWaiter.Sleep(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		/// <summary>
		///  Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }

/// <summary>
/// This property includes the maximum number of hops to allow for a trace.
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("This property includes the maximum number of hops to allow for a trace.")]
[System.ComponentModel.DefaultValue(64)]
[System.ComponentModel.Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public int HopLimit {
  get {
    try {
      return obj.GetMaxTtl();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  set {
    try {
      obj.SetMaxTtl(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
}
/// <summary>
/// This property includes a collection of hops to the RemoteHost .
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("This property includes a collection of hops to the RemoteHost .")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[System.ComponentModel.Browsable(true)]
public TraceHopList Hops {
  get {
    try {
      // Each read builds a new TraceHopList over the core's current hops.
      return new TraceHopList(obj.GetHops(), true);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  
}
/// <summary>
/// This property includes the maximum amount of time to wait for an individual hop to complete.
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("This property includes the maximum amount of time to wait for an individual hop to complete.")]
[System.ComponentModel.DefaultValue(10)]
[System.ComponentModel.Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public int HopTimeout {
  get {
    try {
      return obj.GetTimeoutUnits();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  set {
    try {
      obj.SetTimeoutUnits(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
}

/// <summary>
/// The current status of the component.
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("The current status of the component.")]
[System.ComponentModel.DefaultValue(true)]
[System.ComponentModel.ReadOnly(true)]
[System.ComponentModel.Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public bool Idle {
  get {
    try {
      // Idle is true exactly when the core reports it is stopped.
      return obj.IsStopped();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  
}
/// <summary>
/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
[System.ComponentModel.DefaultValue("")]
[System.ComponentModel.Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string LocalHost {
  get {
    try {
      return obj.GetLocalHost();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  set {
    try {
      obj.SetLocalHost(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
}
/// <summary>
/// This property includes the address of a host to trace to.
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("This property includes the address of a host to trace to.")]
[System.ComponentModel.DefaultValue("")]
[System.ComponentModel.Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string RemoteHost {
  get {
    try {
      return obj.GetRemoteHost();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  set {
    try {
      // Unlike the other setters, this one passes the value to Start2 rather than to a Set call.
      obj.Start2(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
}
/// <summary>
/// This property determines whether the component resolves the host name for each host during the trace.
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("This property determines whether the component resolves the host name for each host during the trace.")]
[System.ComponentModel.DefaultValue(false)]
[System.ComponentModel.Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public bool ResolveNames {
  get {
    try {
      return obj.GetResolveNames();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  set {
    try {
      obj.SetResolveNames(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
}
/// <summary>
/// The timeout for the component.
/// </summary>
[System.ComponentModel.Category("TraceRoute")]
[System.ComponentModel.Description("The timeout for the component.")]
[System.ComponentModel.DefaultValue(60)]
[System.ComponentModel.Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public int Timeout {
  get {
    try {
      return obj.GetTimeout();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
  set {
    try {
      obj.SetTimeout(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e, "TraceRoute");
    }
  }
}


		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// These keys are answered here without reaching the core, and before RTKCheck. They
			// therefore work even when the runtime key check would fail.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			} else if (configurationString == "BuildInfo") {
				// Must match the build number passed to SetBuildNumber and shown in About.
				return "26.0.9785";
			} else if (configurationString == "MajorVersion") {
				return "26";
			} else if (configurationString == "LicenseInfo") {
				return LicenseHelper.GetLicenseInfo(48, typeof(TraceRoute), rtk, "");
			} else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// Everything after the prefix is passed on; for "SetEditionAndPlat=abc" that is
				// "abc". The core is not called.
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			} else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFips(rtk);
			}

			// From here on the key must pass, even for reads.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch (NativeException _e) {
				throw new IPWorksException(_e, "TraceRoute");
			}
		}

		/// <summary>
		/// Processes events from the internal message queue.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.DoEvents();
			}
			catch (NativeException _e) {
				throw new IPWorksException(_e, "TraceRoute");
			}
		}
		/// <summary>
		/// Interrupt the current method.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			}
			catch (NativeException _e) {
				throw new IPWorksException(_e, "TraceRoute");
			}
		}
		/// <summary>
		/// Stops all activity and returns control to the user.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			}
			catch (NativeException _e) {
				throw new IPWorksException(_e, "TraceRoute");
			}
		}
		/// <summary>
		/// Resolves the name of the RemoteHost and provides the resulting IP address in a value. Call this method before calling TraceTo
		/// to get the initial IP address of the RemoteHost.
		/// </summary>
		public void ResolveRemoteHost() {
			RTKCheck();
			try {
				obj.ResolveRemoteHost();
			}
			catch (NativeException _e) {
				throw new IPWorksException(_e, "TraceRoute");
			}
		}
		/// <summary>
		/// Performs a trace to the specified host and fires events for each hop as it occurs.
		/// </summary>
		public void TraceTo(string host) {
			RTKCheck();
			try {
				obj.RunTrace(host);
			}
			catch (NativeException _e) {
				throw new IPWorksException(_e, "TraceRoute");
			}
		}
	}

	/// <summary>
	/// License provider named by the LicenseProviderAttribute on TraceRoute. At runtime, a key
	/// saved in the license context wins. Otherwise it derives a key, saves it into the context,
	/// and returns an empty license so validation still succeeds.
	/// </summary>
	internal class TraceRouteExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ComponentLicense lob = null;

			// A null license makes LicenseManager.Validate throw a LicenseException.
			if (context == null) {
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String key = null;
				try {
					// Lookup failures count as no saved key.
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Exception) {}

				if (key != null) {
					// The key is stored with a trailing NUL in the default encoding, which is
					// UTF-8 on .NET 6, so "ab" becomes the bytes 0x61 0x62 0x00. The instance must
					// be a TraceRoute, and the saved key becomes its runtime key.
					lob = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
					((TraceRoute)instance).RuntimeLicense = key;
				}
				if (lob != null) return lob;
			}

			if (lob == null) {
				String key = null;
				int pk = 0;
				try {
					// Reached at design time, or at runtime when no saved key exists.
					key = LicenseHelper.GetRuntimeKey(48, type, ref pk);
				} catch (System.Exception) {}

				if (key != null) {
					// Saving the key lets a design-time context embed it for later runtime
					// lookups.
					context.SetSavedLicenseKey(type, key);
				}
			}

			// Returned even when no key was found, so this path never makes Validate fail.
			return new ComponentLicense(null);
		}
	}
}
