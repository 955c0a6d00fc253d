using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
	/// <summary>
	///   Traces the path to a host given the domain name or IP  address.
	/// </summary>
	/// <remarks>
	///   Self-contained, easy-to-use component for determining the sequence of hosts used to 
	/// make a connection. The component simply accesses the given address and attempts to determine 
	/// the path taken to reach that destination.
	/// </remarks>
	[DefaultEvent("OnHopResolved")]
	[LicenseProvider(typeof(TraceRouteExtraValues))]          
	public class TraceRoute : Component, ITraceRouteEvents {

		private static object httpCtx = null;

		/// <summary>
		/// Any exception while looking up the context counts as no context, so the constructor's
		/// licence branch does not fail here.
		/// </summary>
		static private object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		static private object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Token for LicenseManager.LockContext. The same instance must be passed to UnlockContext,
		/// so it is kept in one static field.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Walks the whole InnerException chain and rethrows the first TaskCanceledException it
		/// finds. A cancellation buried inside a MailException therefore reaches the caller as
		/// cancellation, not wrapped in IPWorksException.
		/// </summary>
		void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}

		/// <summary>
		///   The TraceRoute component constructor.
		/// </summary>
		public TraceRoute() : this(null, null) { }

		/// <summary>
		///   The TraceRoute component constructor.
		/// </summary>
		public TraceRoute(string rtk) : this(null, rtk) { }

		/// <summary>
		///   The TraceRoute component constructor.
		/// </summary>
		public TraceRoute(IContainer container) : this(container, null) { }
		private TraceSession obj = null;
		private EventCallRunner syncObj;
		private readonly AsyncReentrantLock objLock = new AsyncReentrantLock(); // internal object for locking

		/// <summary>
		/// All other constructors chain here. A MailException during session setup is swallowed, so
		/// licensing still runs with the defaults only partly applied.
		/// </summary>
		public TraceRoute(IContainer container, string rtk) {
			if (container != null)
				container.Add(this);

			// These defaults must match the DefaultValue attributes on HopLimit (64), HopTimeout
			// (10), ResolveNames (false) and Timeout (60). If they differ, the designer misjudges
			// which values need serialising.
			try {
				// The runner gets objLock before the session exists, and only then is its Context
				// pointed at the session, because each needs the other.
				syncObj = new EventCallRunner(objLock);
				obj = new TraceSession(this, syncObj);
				syncObj.Context = obj;

				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetMaxHops(64);
				obj.SetHopTimeout(10);
				obj.SetResolveHostnames(false);
				obj.SetTimeout8(60);
			}
			catch (MailException) {
			}

			// Licence checks take the first match: the global skip, then an explicit runtime key,
			// then runtime use with an HTTP context, then plain LicenseManager validation.
			if (LicenseChecker.IsLicenseCheckSkipped()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so the swap happens under a lock
				// on the LicenseManager type. Validation errors are swallowed, so this branch
				// never throws.
				lock (typeof(LicenseManager)) {
					LicenseContext old_context = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(TraceRoute), this);
					}
					catch (Exception) {
					}
					finally {
						// Unlock before restoring, because CurrentContext cannot be reassigned
						// while the context is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = old_context;
					}
				}
			}
			else {
				// Exceptions from Validate propagate out of the constructor. The returned licence
				// is kept in lob and released in MyDispose.
				lob = LicenseManager.Validate(typeof(TraceRoute), this);
			}
		}

		private bool disposed = false;
		private string rtk = null;
		private bool rtk_pass = false;
		private License lob = null;

		//The About property.
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorks.AboutTraceRouteTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.vendor.example")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		// Runtime license key (derived automatically from the development license)
		[DefaultValue("")]
		[Category("TraceRoute")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty. Otherwise it derives a key, caches it,
			// and returns "" rather than null when derivation fails.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try {
					int num = 0;
					rtk = LicenseHelper.GetRuntimeKey(48, typeof(TraceRoute), ref num);
				}
				catch (Exception) {
				}
				return rtk == null ? "" : rtk; 
			}
			// Null and empty values are ignored, so a blank designer value never clears the key.
			// Only "-" clears it, and the next get derives a fresh one.
			set {
				if (value != null && value.Length > 0)
					rtk = value;

				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// Validation runs once per instance. If ValidateRuntimeKey throws, rtk_pass stays false
		/// and the next public call validates again.
		/// </summary>
		void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.ValidateRuntimeKey(48, typeof(TraceRoute), rtk);
				rtk_pass = true;
			}
		}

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
		/// base.Dispose sits in finally, so Component teardown (container removal, the Disposed
		/// event) happens even if disposing the session throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();

				if (!disposed) {
					disposed = true;
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Handlers return a Task and are awaited one after another, so a slow handler delays the
		/// next one.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);


		/// <summary>
		///   Fired when information is available about errors during data delivery.
		/// </summary>
		/// <remarks>
		/// <para>
		///   The event handler receives a parameter of type <see cref="TraceRouteErrorEventArgs" />, that exposes the following fields.
		/// </para>
		/// <para>
		///   <b>errorCode</b> is the code associated with this error.
		/// </para>
		/// <para>
		///   <b>description</b> is the textual description of the error condition.
		/// </para>
		/// <para>
		///   <b>cancellationToken</b> is a cancellation token that can be used to signal cancellation of this async call.
		/// </para>
		/// </remarks>
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<TraceRouteErrorEventArgs> OnError;
		/// <summary>
		/// Called by the session, not by users. With no subscribers, no args are built. A failing
		/// Error handler goes only to ReportError and is never fed back into OnError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			if (OnError == null)
				return;  // do nothing if the user has not registered for this event

			TraceRouteErrorEventArgs e = new TraceRouteErrorEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;

			// The active count is raised for the whole handler run. It is lowered in finally, even
			// when a handler throws or cancellation is requested.
			objLock.IncrementActive();
			try {
				Delegate[] handlers = OnError.GetInvocationList();
				foreach (AsyncEventHandler<TraceRouteErrorEventArgs> handler in handlers) {
					// Cancellation is checked before each handler. The resulting
					// OperationCanceledException is caught below and reported like a handler
					// failure.
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, e));
				}
			}
			catch (Exception ex) {
				// Handler exceptions are wrapped with error code -1, with the handler's message
				// appended.
				MailException eventError = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.ReportError(eventError);
			}
			finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>
		///   This event is fired for each hop in the trace to the <see cref="RemoteHost" /> .
		/// </summary>
		/// <remarks>
		/// <para>
		///   The event handler receives a parameter of type <see cref="TraceRouteHopEventArgs" />, that exposes the following fields.
		/// </para>
		/// <para>
		///   <b>hopNumber</b> is the hop count of the discovered host.
		/// </para>
		/// <para>
		///   <b>hostAddress</b> is the address of the host discovered.
		/// </para>
		/// <para>
		///   <b>duration</b> is the total time of the call.
		/// </para>
		/// <para>
		///   <b>cancellationToken</b> is a cancellation token that can be used to signal cancellation of this async call.
		/// </para>
		/// </remarks>
		[Description("This event is fired for each hop in the trace to the RemoteHost .")]
		public event AsyncEventHandler<TraceRouteHopEventArgs> OnHop;
		/// <summary>
		/// Same pattern as FireError, except that a handler failure is first raised through OnError
		/// and then passed to ReportError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireHop(int hopNumber, string hostAddress, int duration, CancellationToken cancellationToken) {
			if (OnHop == null)
				return;  // do nothing if the user has not registered for this event

			TraceRouteHopEventArgs e = new TraceRouteHopEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._HopNumber = hopNumber;
			e._HostAddress = hostAddress;
			e._Duration = duration;

			objLock.IncrementActive();
			try {
				Delegate[] handlers = OnHop.GetInvocationList();
				foreach (AsyncEventHandler<TraceRouteHopEventArgs> handler in handlers) {
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, e));
				}
			}
			catch (Exception ex) {
				MailException eventError = new MailException(ex, -1, "An unhandled error occurred in the Hop event handler: " + ex.Message);
				await ReportEventError(eventError, cancellationToken);
				obj.ReportError(eventError);
			}
			finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>
		///   This event is fired when the name of a hop address is found.
		/// </summary>
		/// <remarks>
		/// <para>
		///   The event handler receives a parameter of type <see cref="TraceRouteHopResolvedEventArgs" />, that exposes the following fields.
		/// </para>
		/// <para>
		///   <b>hopNumber</b> is the hop count of the host address.
		/// </para>
		/// <para>
		///   <b>statusCode</b> is the status of the name resolution.
		/// </para>
		/// <para>
		///   <b>hopHostName</b> is the hostname of the hop address.
		/// </para>
		/// <para>
		///   <b>cancellationToken</b> is a cancellation token that can be used to signal cancellation of this async call.
		/// </para>
		/// </remarks>
		[Description("This event is fired when the name of a hop address is found.")]
		public event AsyncEventHandler<TraceRouteHopResolvedEventArgs> OnHopResolved;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireHopResolved(int hopNumber, int statusCode, string hopHostName, CancellationToken cancellationToken) {
			if (OnHopResolved == null)
				return;  // do nothing if the user has not registered for this event

			TraceRouteHopResolvedEventArgs e = new TraceRouteHopResolvedEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._HopNumber = hopNumber;
			e._StatusCode = statusCode;
			e._HopHostName = hopHostName;

			objLock.IncrementActive();
			try {
				Delegate[] handlers = OnHopResolved.GetInvocationList();
				foreach (AsyncEventHandler<TraceRouteHopResolvedEventArgs> handler in handlers) {
					e.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, e));
				}
			}
			catch (Exception ex) {
				MailException eventError = new MailException(ex, -1, "An unhandled error occurred in the HopResolved event handler: " + ex.Message);
				await ReportEventError(eventError, cancellationToken);
				obj.ReportError(eventError);
			}
			finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>
		/// Delivers a wrapped handler failure to OnError. An exception from any Error handler ends
		/// the loop and is swallowed, so it never re-enters the error path. No cancellation check
		/// is made between handlers.
		/// </summary>
		private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
			if (OnError != null) {
				TraceRouteErrorEventArgs args = new TraceRouteErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				try {
					Delegate[] handlers = OnError.GetInvocationList();
					foreach (AsyncEventHandler<TraceRouteErrorEventArgs> handler in handlers) {
						await InvokeHandler(() => handler(this, args));
					}
				}
				catch (Exception) {
					// capturing exceptions thrown from the error event so that they do not propagate to the internal error event
				}
			}
		}

		/// <summary>
		///   If set, all event calls are posted through this synchronization context.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		private SynchronizationContext invoker = null;

		/// <summary>
		/// Runs one handler. When InvokeThrough is set to another context, the handler is posted
		/// there and awaited twice: once for the post to start it and hand back its Task, and once
		/// for that Task to finish.
		/// </summary>
		private async Task InvokeHandler(Func<Task> invoke)
		{
			SynchronizationContext context = invoker;
			// When no context is set, or the code is already on the chosen one, the handler is
			// called inline.
			if (context != null && context != SynchronizationContext.Current) {
				// Respect the user's preference to invoke the handler from a non asynchronous context
				var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				// RunContinuationsAsynchronously keeps the awaiting code from resuming on the
				// posted context's thread. A synchronous throw in the handler is stored in the
				// task and surfaces at the await.
				context.Post(state => {
					try {
						posted.TrySetResult(invoke());
					} catch (Exception e) {
						posted.TrySetException(e);
					}
				}, null);
				// We are basically waiting for another task to then wait on to finish. When this task is complete we know the event handler is done.
				await await posted.Task;
			} else {
				// Invoke directly because the user is await ready
				await invoke();
			}
		}

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this 
		///   component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		///   This property includes the maximum number of hops to allow for a trace.
		/// </summary>
		[Category("TraceRoute")]
		[Description("This property includes the maximum number of hops to allow for a trace.")]
		[DefaultValue(64)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int HopLimit {
			// Every property below maps a MailException from the session to an IPWorksException
			// tagged "TraceRoute". Other exceptions pass through unchanged.
			get {
				try {
					return obj.GetMaxHops();
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
			set {
				try {
					obj.SetMaxHops(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}

		/// <summary>
		///   This property includes a collection of hops to the <see cref="RemoteHost" /> .
		/// </summary>
		[Category("TraceRoute")]
		[Description("This property includes a collection of hops to the RemoteHost .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public TraceHopList Hops {
			get {
				try {
					return new TraceHopList(obj.GetHops(), true);
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}

		/// <summary>
		///   This property includes the maximum amount of time to wait for an individual hop to complete.
		/// </summary>
		[Category("TraceRoute")]
		[Description("This property includes the maximum amount of time to wait for an individual hop to complete.")]
		[DefaultValue(10)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int HopTimeout {
			get {
				try {
					return obj.GetHopTimeout();
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
			set {
				try {
					obj.SetHopTimeout(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}

		/// <summary>
		///   The current status of the component.
		/// </summary>
		[Category("TraceRoute")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
				try {
					return obj.IsRunning();
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("TraceRoute")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}

		/// <summary>
		///   This property includes the address of a host to trace to.
		/// </summary>
		[Category("TraceRoute")]
		[Description("This property includes the address of a host to trace to.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string RemoteHost {
			get {
				try {
					return obj.GetRemoteHostName();
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
			set {
				try {
					obj.SetRemoteHost(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}

		/// <summary>
		///   This property determines whether the component resolves the host name for each host during the trace.
		/// </summary>
		[Category("TraceRoute")]
		[Description("This property determines whether the component resolves the host name for each host during the trace.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ResolveNames {
			get {
				try {
					return obj.GetResolveHostnames();
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
			set {
				try {
					obj.SetResolveHostnames(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}

		/// <summary>
		///   The timeout for the component.
		/// </summary>
		[Category("TraceRoute")]
		[Description("The timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					return obj.GetTimeout();
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
			set {
				try {
					obj.SetTimeout8(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e, "TraceRoute");
				}
			}
		}


		/// <summary>
		///   Set or retrieves configuration settings.
		/// </summary>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>
		/// Disposal is checked first by the flag, then by a null session. obj is read once into
		/// localObj, so the whole call uses one session.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("TraceRoute");
			}

			TraceSession localObj = obj;
			if (localObj == null){
				throw new ObjectDisposedException("TraceRoute");
			}
			// These exact, case-sensitive keys are answered locally, before the runtime key check
			// and without taking the lock.
			if (configurationString == "NodeID"){
				return NodeIdProvider.GetNodeId();
			}
			if (configurationString == "BuildInfo"){
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion"){
				return "26";
			}
			if (configurationString == "LicenseInfo"){
				return LicenseHelper.GetLicenseInfo(48, typeof(TraceRoute), rtk, "");
			}
			// Matches a case-insensitive UseFIPSCompliantAPI prefix after trimming, with an '='
			// past the first character. Example: " UseFIPSCompliantAPI=true" matches, but
			// "UseFIPSCompliantAPI" alone does not. The setting is still passed to the session
			// afterwards.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFipsMode(rtk);
			}
			// From here on the runtime key must be valid. A failed check throws before the lock is
			// requested.
			RTKCheck();

			// If the lock is not entered, no key is taken and the token is not installed, yet the
			// operation still runs. ReleaseCurrentKey gets the same flag, so it releases only what
			// was taken.
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered) {
					localObj.SetCancellationToken(cancellationToken);
				}
				return await localObj.ConfigAsync(configurationString);
			}
			catch (MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TraceRoute");
			}
			finally {
				// The token is reset to None only when it was installed, and the reset is skipped
				// once the component is disposed.
				if (entered && !disposed) {
					localObj.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>
		///   Processes events from the internal message queue.
		/// </summary>
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}

		/// <summary>
		/// Uses the same disposal, key and lock sequence as Config; only the session call differs.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("TraceRoute");
			}

			TraceSession localObj = obj;
			if (localObj == null){
				throw new ObjectDisposedException("TraceRoute");
			}
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered) {
					localObj.SetCancellationToken(cancellationToken);
				}
				await localObj.StopAsync();
			}
			catch (MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TraceRoute");
			}
			finally {
				if (entered && !disposed) {
					localObj.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(entered);
			}
		}



		/// <summary>
		///   Interrupt the current method.
		/// </summary>
		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}

		public async Task Interrupt(CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("TraceRoute");
			}

			TraceSession localObj = obj;
			if (localObj == null){
				throw new ObjectDisposedException("TraceRoute");
			}
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered) {
					localObj.SetCancellationToken(cancellationToken);
				}
				await localObj.InterruptAsync();
			}
			catch (MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TraceRoute");
			}
			finally {
				if (entered && !disposed) {
					localObj.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   Reset the TraceRoute component.
		/// </summary>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		public async Task Reset(CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("TraceRoute");
			}

			TraceSession localObj = obj;
			if (localObj == null){
				throw new ObjectDisposedException("TraceRoute");
			}
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered) {
					localObj.SetCancellationToken(cancellationToken);
				}
				await localObj.PrepareAsync();
			}
			catch (MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TraceRoute");
			}
			finally {
				if (entered && !disposed) {
					localObj.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   Resolves the Remote Host.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method resolves the <see cref="RemoteHost" />.
		/// </para>
		/// </remarks>
		public Task ResolveRemoteHost() {
			return ResolveRemoteHost(CancellationToken.None);
		}

		public async Task ResolveRemoteHost(CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("TraceRoute");
			}

			TraceSession localObj = obj;
			if (localObj == null){
				throw new ObjectDisposedException("TraceRoute");
			}
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered) {
					localObj.SetCancellationToken(cancellationToken);
				}
				await localObj.ReapplyRemoteHostAsync();
			}
			catch (MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TraceRoute");
			}
			finally {
				if (entered && !disposed) {
					localObj.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   Trace to a host.  This is the primary method for explicitly setting/overriding the remote host to trace to.
		/// </summary>
		public Task TraceTo(string host) {
			return TraceTo(host, CancellationToken.None);
		}

		public async Task TraceTo(string host, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("TraceRoute");
			}

			TraceSession localObj = obj;
			if (localObj == null){
				throw new ObjectDisposedException("TraceRoute");
			}
			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered) {
					localObj.SetCancellationToken(cancellationToken);
				}
				await localObj.TraceAsync(host);
			}
			catch (MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TraceRoute");
			}
			finally {
				if (entered && !disposed) {
					localObj.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(entered);
			}
		}
	}
}
