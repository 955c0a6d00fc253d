using System;
using System.Text;
using System.Threading;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using nsoftware.async.IPWorks;
using TlsHandshake;



namespace nsoftware.async.IPWorks {
	#pragma warning disable CS0414,CS0219,CS4014,CS4012,CS0467,CS0168,CS1723

	/// <summary>
	/// The NetClock component can be used to set the local system's time via the supported RFC `SNTP <https://datatracker.ietf.org/doc/html/rfc2030>`_ or `TIME <https://datatracker.ietf.org/doc/html/rfc868>`_ .
	/// 
	/// 
	/// 
	/// Most commonly used properties:
	/// 
	/// The :py:attr:`Protocol<NetClOne.Protocol>` property selects the protocol to use when performing the clock synchronization.
	/// 
	/// By default, the component will use the `IETF SNTP<https://datatracker.ietf.org/doc/html/rfc2030>`_ , but can be set to the `IETF TIME<https://datatracker.ietf.org/doc/html/rfc868>`_ protocol by setting the :py:attr:`Protocol<NetClOne.Protocol>` property to tpTIME.
	/// 
	/// The value of the :py:attr:`TimeServer<NetClOne.TimeServer>` property specifies the hostname or IP address of the remote time server to synchronize with. A remote time server list is available at `San Diego State University <http://tf.nist.gov/service/servers.html>`_ .
	/// 
	/// Call the :py:meth:`GetAndSetTime<NetClOne.GetAndSetTime>` method to retrieve the time from the specified time server and locally set the time.
	/// 
	/// The :py:attr:`TimePort<NetClOne.TimePort>` property specifies the port to synchronize the time on a remote server. This will almost always be port 123. Alternate ports may be defined by the remote server.
	/// 
	/// Call the :py:meth:`GetTime<NetClOne.GetTime>` method to request that the remote time server send the current time to the client. The remote time will be returned in the :py:attr:`ServerTime<NetClOne.ServerTime>` property and the :py:attr:`LocalTime<NetClOne.LocalTime>` property will be updated accordingly. To adjust the local system clock to match the remote time server, call the :py:meth:`GetAndSetTime<NetClOne.GetAndSetTime>` method.
	/// 
	/// </summary>
	[DefaultEvent("OnError")]
	[LicenseProvider(typeof(NetClockExtraValues))]
	public class NetClock : System.ComponentModel.Component, TlsHandshake.IClockComponent {

		private TlsHandshake.NtpClient obj; // the wrapper object that does all the work

		// IP transports use the following pattern when sharing their lock for their synchronization context:
		//  - Calls may come In on any thread, so we must ensure only 1 call is active at a time
		//  - If the calling thread already owns this lock, this means this call is the result of
		//    a callback firing. In that case, we should throw an error.
		//  - If the calling thread does not own the lock, we ensure no locks are held within IPWorks,
		//    then wait until the calling thread can obtain the lock.
		private readonly AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();

		// Data synchronization occurs through this instance.
		// This specific flavor will automatically delegate all property accesses to
		// a specific thread, and synchronize all event firings back to the main thread;
		// yet remain thread safe in the same way as commented above. 
		private TlsHandshake.EventCallRunner syncObj;

		/// <summary>
		/// Static because the LicenseManager context it guards is shared by every instance in the
		/// process.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch { // no (or a different) System.Web.HttpContext, e.g. when run outside of ASP.NET.
				return null;
			}
		}

		private static object GetHttpContextBase() { 
			return null;
		}

		// This rethrows if an OperationCanceledException is detected.
		// 
		// We want to surface a TaskCanceledException reflecting cancellation at the async call-site, rather than the 
		// adapted (to match the .NET exception structure) versions of IPWorks cancel exceptions (ipwCancel subclasses).
		private void CheckCancelException(Exception e) {
			// Walks the whole InnerException chain and rethrows the first TaskCanceledException
			// found. If there is none it returns, and the caller wraps the original exception
			// instead.
			while (e != null) {
				if (e is TaskCanceledException) throw e;
				e = e.InnerException;
			}
		}

		/// <summary>
		/// Creates an instance of the component. Also creates an instance of the underlying wrapper class.
		/// </summary>
		public NetClock() : this(null, null) {
		}

		/// <summary>
		/// Creates an instance of the component, specifying the runtime license key. Also creates an instance of the underlying wrapper class.
		/// @examples
		/// ```nsoftware.IPWorks.NetClock cl = new nsoftware.IPWorks.NetClock("my_runtime_license");
		/// ```
		/// </summary>
		/// <param name="rtk">The runtime license to use.</param>
		public NetClock(string rtk) : this(null, rtk) {
		}

		
		public NetClock(System.ComponentModel.IContainer container) : this(container, null){
		}

		public NetClock(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);

			// initialize the internal class
			try {
				// Order matters. The runner needs the lock before the wrapper is built on top of
				// it, and the runner's Context can only point back at the wrapper once the wrapper
				// exists.
				syncObj = new TlsHandshake.EventCallRunner(objLock);
				obj = new TlsHandshake.NtpClient(this, syncObj);
				syncObj.Context = obj;

				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// These start values must match the DefaultValue attributes on Protocol, Timeout
				// and TimeServer, or the designer treats defaults as changes. For example, 1 here
				// has to equal (int)NetClockProtocols.tpSNTP.
				obj.SetProtocol(1);
				obj.SetTimeout8(60);
				obj.SetServerHost("pool.ntp.org");
			} catch (TlsHandshake.MailException ce) {}

			// License sources are tried in a fixed order: an installed license, then a
			// caller-supplied key, then the hosted-web path, then the provider. The first that
			// applies returns. With an installed license, rtk_pass is set and any rtk argument is
			// ignored.
			if (TlsHandshake.LicenseChecker.IsLicensed()) {
				rtk_pass = true;
				return;
			}

			// If a runtime key is provided, use it.
			if (rtk != null) {
				this.rtk = rtk;
				// Throws from the constructor if the supplied key fails the check, so no instance
				// is handed back.
				RTKCheck();
				return;
			}

			// If an AspNetHostingPermission exists (that is, inside ASP.NET), and we are not at design
			// time, do the .LIC check.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so swapping it is serialized
				// across all threads and restored in finally. Validation failures here are
				// swallowed and the instance is still built.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// The same static object must be passed to UnlockContext. LockContext
						// blocks other code from changing CurrentContext while Validate runs.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(NetClock), this);
					} catch(Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
				return;
			}
			
			// We're not in ASP.NET (this is an available library after all), and we 
			// are not using a user-provided runtime key, so we check an embedded key.
			lob = LicenseManager.Validate(typeof(NetClock), this);
		}
		

		[ParenthesizePropertyName(true), EditorAttribute("nsoftware.async.IPWorks.AboutNetClockTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), Description("Information about the component. Click to visit the product web page."), DefaultValueAttribute("IPWorks 2026 - www.nsoftware.com")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			// The setter ignores values so designer-serialized text cannot change the fixed
			// string.
			set { }
		}

		private string rtk;
		[DefaultValue(""), Category("NetClock"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A derived key is cached in rtk, so the lookup runs only while rtk is null or
				// empty. If lookup fails the getter returns "" rather than null.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int status = 0;
					rtk = TlsHandshake.LicenseHelper.GetRuntimeKey(43, typeof(NetClock), ref status);
				} catch(Exception) {}
				return rtk ?? "";
			}
			set {
				if (value != null && value.Length > 0)
					rtk = value;
				// "-" clears the key: it first passes the length test, then is replaced by null. A
				// null or empty value leaves the current key unchanged.
				if (value == "-")
					rtk = null;
			}
		}

		private bool rtk_pass = false;

		/// <summary>
		/// Must be called before use of any licensed method. Will throw an exception if an invalid runtime license is given.
		/// </summary>
		private void RTKCheck() {
			// rtk_pass is set only after CheckRuntimeKey returns. A failing check leaves it false
			// and the key is checked again on the next call.
			if (rtk_pass) return;
			TlsHandshake.LicenseHelper.CheckRuntimeKey(43, typeof(NetClock), rtk);
			rtk_pass = true;
		}

		private void MyDispose() {
			// lob is nulled after disposal so a repeated Dispose does not dispose the license
			// twice.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		private bool disposed;
		private System.ComponentModel.License lob;

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				// disposed is set only after MyDispose has run. Methods then throw
				// ObjectDisposedException and skip resetting the wrapper's token.
				if (!disposed) {
					disposed = true;
				}
			}
			finally {
				// base.Dispose runs even if releasing the wrapper throws, so container removal and
				// the Disposed event still happen.
				base.Dispose(disposing);
			}
		}
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<NetClockErrorEventArgs> OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			if (OnError != null) {
				NetClockErrorEventArgs e = new NetClockErrorEventArgs(cancellationToken);
				
				// Charset is taken from the wrapper at firing time, not fixed when the args are
				// created.
				e.Charset = obj.GetCharset();
				
				e._ErrorCode = errorCode;
				e._Description = description;
// Counts this event firing as active on the shared lock for as long as handlers run. The decrement
// sits in the finally so a throwing handler cannot leave the count raised.
objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<NetClockErrorEventArgs> handler in OnError.GetInvocationList()) {
						// If cancellation is requested, bail, do not allow the remaining handlers to fire.
						e.CancellationToken.ThrowIfCancellationRequested();
						// Call the single handler
						await InvokeHandler(() => handler(this, e) );
					}
				} catch (Exception ex) {
					// Any handler exception is wrapped with code -1 and handed back to the wrapper
					// object. FireError itself never throws for a handler failure.
					TlsHandshake.MailException ce = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(ce);
				} finally {
					objLock.DecrementActive();
				}
			}
		}
		private async Task ReportEventError(TlsHandshake.MailException ce, CancellationToken cancellationToken) {
			if (OnError != null) {
				// Errors raised by these handlers are discarded so an error report cannot fail the
				// operation that caused it.
				NetClockErrorEventArgs args = new NetClockErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				try {
					foreach (AsyncEventHandler<NetClockErrorEventArgs> handler in OnError.GetInvocationList()) {
						await InvokeHandler(() => handler(this, args) );
					}
				}
				catch (Exception) {
					// Though we don't want an error in an error event to stop the application, 
					// this error may be due to the Error event handler being removed between
					// the time the event is triggered, and the time the server attempts to fire
					// it. We don't want to cause mass hysteria for a common simultaneity issue.
				}
			}
		}

		
		private SynchronizationContext invoker;
		[DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it."), DefaultValueAttribute(null), BrowsableAttribute(true)]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		private async Task InvokeHandler(Func<Task> invoke) {
		
			SynchronizationContext i = invoker;
			// Handlers are posted only when an invoker is set and differs from the current
			// context. When already on that context the handler runs directly, with no extra post.
			if (i != null && i != SynchronizationContext.Current) { // we have an invoker to sync calls through, and it's a new thread
				// if no running threads, go async - the first thread posted will mean SynchronizationContext.Current will be non-null.
				var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				// Exceptions thrown synchronously by invoke() are captured into the completion
				// source. Otherwise they would be raised on the invoker's thread and this await
				// would never finish.
				i.Post(state => { try { posted.TrySetResult(invoke()); } catch (Exception e) { posted.TrySetException(e); } }, null);
				// The first await waits until the posted callback has run and started the handler,
				// and yields the handler's own Task. The second await waits for that Task, so a
				// handler's exception surfaces here on either path.
				await await posted.Task;
				return;
			}

			await invoke();
		}

		[
		Description("Gets or sets an object that can be used to synchronize access to this component."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Object SyncRoot { 
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		/// Resolves the name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// 
		/// This property designates the name (or local IP) of the local network interface from which to send datagrams.
		/// For most applications, this property should be left blank to let the system determine the local interface automatically.
		/// In order to send datagrams from a specific local interface, however, set to a valid name or (local) IP address for that interface.
		/// 
		/// On connection, the component will examine the value of this property (first resolving "" to the address recommended by the operating system).
		/// Then, the component will enumerate the local network interfaces present in the system to check if the value is the address of one of them.
		/// If not, the component will resolve the value (as if it were a hostname) and again check.
		/// This allows the set of valid values to include machine names, fully qualified domain names, and IP addresses of every interface.
		/// 
		/// </summary>
	 	[
		Category("NetClock"),
		Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
		DefaultValue(""),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string LocalHost{
			get {
				try {
					// Each accessor turns the wrapper's internal exception into IPWorksException
					// with "NetClock" as the source. Other exception types pass through unchanged.
					return obj.GetLocalHost();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}
		
		/// <summary>
		/// This property includes the time returned by the TimeServer converted to local time.
		///  
		/// 
		/// This property will be updated when the :py:meth:`GetTime<NetClOne.GetTime>` or :py:meth:`GetAndSetTime<NetClOne.GetAndSetTime>` methods are called.
		/// </summary>
	 	[
		Category("NetClock"),
		Description("This property includes the time returned by the TimeServer converted to local time."),
		DefaultValue(""),
		ReadOnly(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string LocalTime{
			get {
				try {
					return obj.GetLocalTime();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}

		/// <summary>
		/// This property is the protocol used by the component.
		/// 
		/// The value of the :py:attr:`Protocol<NetClOne.Protocol>` property specifies the protocol to use when performing the clock synchronization. By default, the component will use the `IETF SNTP <https://www.ietf.org/rfc/rfc2030.txt>`_ , but can be set to the `IETF TIME <https://datatracker.ietf.org/doc/html/rfc868>`_ protocol.
		/// </summary>
	 	[
		Category("NetClock"),
		Description("This property is the protocol used by the component."),
		DefaultValue(NetClockProtocols.tpSNTP),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public NetClockProtocols Protocol{
			get {
				try {
					// A plain cast: enum values map one-to-one onto the wrapper's integer codes,
					// and an out-of-range integer still casts without error.
					return (NetClockProtocols) obj.GetProtocol();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
			set {
				try {
					obj.SetProtocol((int) value);
				}catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}
		
		/// <summary>
		/// This property includes the time returned by the TimeServer .
		/// 
		/// 
		/// This property will be updated after the :py:meth:`GetTime<NetClOne.GetTime>` or :py:meth:`GetAndSetTime<NetClOne.GetAndSetTime>` methods are called. The value returned is the remote time server's time converted to a string. This value is usually compared to the :py:attr:`LocalTime<NetClOne.LocalTime>` property to determine any clock skew. 
		/// </summary>
	 	[
		Category("NetClock"),
		Description("This property includes the time returned by the TimeServer ."),
		DefaultValue(""),
		ReadOnly(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string ServerTime{
			get {
				try {
					return obj.GetFormattedTime();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}

		/// <summary>
		/// The timeout for the component.
		/// 
		/// If Timeout = 0, the component will time out in the event a method can not complete immediately.
		/// 
		/// If Timeout > 0, methods will not time out until the specified timeout expires. In particular, methods will block for up to Timeout seconds waiting for a response from the remote host. If no response is received after Timeout seconds, the component fails with an error.
		/// </summary>
	 	[
		Category("NetClock"),
		Description("The timeout for the component."),
		DefaultValue(60),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public int Timeout{
			get {
				try {
					return obj.GetTimeout();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
			set {
				try {
					// Per the summary above, 0 makes methods time out unless they complete
					// immediately, and a positive value is a limit in seconds.
					obj.SetTimeout8(value);
				}catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}

		/// <summary>
		/// This property includes the User Datagram Protocol (UDP) port where the remote time server is listening.
		///  
		/// 
		/// This value defaults to 123 as it is the `UDP <https://datatracker.ietf.org/doc/html/rfc768>`_ port commonly used for clock synchronization and time services.
		/// </summary>
	 	[
		Category("NetClock"),
		Description("This property includes the User Datagram Protocol (UDP) port where the remote time server is listening."),
		DefaultValue(123),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int TimePort{
			get {
				try {
					return obj.GetPort();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
			set {
				try {
					obj.SetPort(value);
				}catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}
		
		/// <summary>
		/// This property includes the time server from which to request the time.
		/// 
		/// The value of :py:attr:`TimeServer<NetClOne.TimeServer>` specifies the hostname or IP address of the remote time server to synchronize with. Some public servers that can be used are listed below:
		/// 
		/// |
		/// 
		/// Address, Owner, Location, Supported Access Type
		/// 
		/// pool.ntp.org, Pool of volunteer organizations and individuals, Global, NTP
		/// 
		/// time.nist.gov, National Institute of Standards and Technology (NIST), Maryland, NTP
		/// 
		/// utility.arizona.edu, `University of Arizona <https://tf.nist.gov/tf-cgi/servers.cgi#>`_ , Arizona, NTP
		/// 
		/// 
		/// 
		///  
		/// 
		/// `A more complete remote time server list is available at the University of San Diego State University <https://tf.nist.gov/tf-cgi/servers.cgi#>`_ .
		/// </summary>
	 	[
		Category("NetClock"),
		Description("This property includes the time server from which to request the time."),
		DefaultValue("pool.ntp.org"),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string TimeServer{
			get {
				try {
					return obj.GetServerHost();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
			set {
				try {
					obj.SetServerHost(value);
				}catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}

		/// <summary>
		/// The current status of the component.
		/// 
		/// </summary>
	 	[
		Category("NetClock"),
		Description("The current status of the component."),
		DefaultValue(true),
		ReadOnly(true),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Idle{
			get {
				try {
					return obj.IsIdle();
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "NetClock");
				}
			}
		}

		/// <summary>
		/// Accepts a configuration setting and either returns its value, or applies the specified value.
		/// 
		/// Configurations are used to expose implementation specific functionality.
		/// 
		/// </summary>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>
		/// Accepts a configuration setting and either returns its value, or applies the specified value.
		/// 
		/// Configurations are used to expose implementation specific functionality.
		/// 
		/// </summary>
		public async Task<string> Config (string configurationString, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("NetClock");
			// obj is read once, so the null check and every later use see the same reference. A
			// failed initialization leaves it null, which is reported as ObjectDisposedException.
			TlsHandshake.NtpClient localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("NetClock");
			// These exact, case-sensitive keys are answered locally, with no license check and no
			// lock. A null string falls through to the wrapper.
			if (configurationString == "NodeID")
				return TlsHandshake.NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion")
				return "26";
			if (configurationString == "LicenseInfo")
				return TlsHandshake.LicenseHelper.GetLicenseInfo(43, typeof(NetClock), this.rtk, "");
			
			// Enabling FIPS happens before RTKCheck and before the lock. It needs the name at the
			// start (case-insensitive, leading spaces ignored) and an '=' after the first
			// character.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase)
				&& configurationString.IndexOf('=') > 0)
				TlsHandshake.LicenseHelper.EnableFips(rtk);
			RTKCheck();

			// If entered is false this call did not take the lock. The token is then not
			// installed, and ReleaseCurrentKey is told not to release a key it never acquired.
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				this.objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				return await localObj.ConfigAsync(configurationString);
			} catch (TlsHandshake.MailException ce) {
				CheckCancelException(ce);
				throw new IPWorksException(ce, "NetClock");
			} finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}	

		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}

		public async Task DoEvents (CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("NetClock");
			TlsHandshake.NtpClient localObj = this.obj;
			if (localObj == null) throw new ObjectDisposedException("NetClock");
			RTKCheck();

			// Same lock and token pattern as Config. A second call waits here until the active one
			// releases the lock.
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				this.objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.StopAsync();
				return;
			} catch (TlsHandshake.MailException ce) {
				CheckCancelException(ce);
				throw new IPWorksException(ce, "NetClock");
			} finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}	

		/// <summary>
		/// Sets the local system's time to the same as the synchronized time.
		/// </summary>
		public Task GetAndSetTime() {
			return GetAndSetTime(CancellationToken.None);
		}

		/// <summary>
		/// Sets the local system's time to the same as the synchronized time.
		/// </summary>
		public async Task GetAndSetTime (CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("NetClock");
			TlsHandshake.NtpClient localObj = this.obj;
			if (localObj == null) throw new ObjectDisposedException("NetClock");
			RTKCheck();

			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				this.objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.SetTimeAsync();
				return;
			} catch (TlsHandshake.MailException ce) {
				CheckCancelException(ce);
				throw new IPWorksException(ce, "NetClock");
			} finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}	

		/// <summary>
		/// Gets the synchronized time without setting the local system's time.
		/// </summary>
		public Task GetTime() {
			return GetTime(CancellationToken.None);
		}

		/// <summary>
		/// Gets the synchronized time without setting the local system's time.
		/// </summary>
		public async Task GetTime (CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("NetClock");
			TlsHandshake.NtpClient localObj = this.obj;
			if (localObj == null) throw new ObjectDisposedException("NetClock");
			RTKCheck();

			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				this.objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				// GetTime and GetAndSetTime call different wrapper operations. Only GetAndSetTime
				// is documented to change the system clock.
				await localObj.SyncTwiceAsync();
				return;
			} catch (TlsHandshake.MailException ce) {
				CheckCancelException(ce);
				throw new IPWorksException(ce, "NetClock");
			} finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}	

		/// <summary>
		/// Interrupt the currently running method.
		/// </summary>
		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}

		/// <summary>
		/// Interrupt the currently running method.
		/// </summary>
		public async Task Interrupt (CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("NetClock");
			TlsHandshake.NtpClient localObj = this.obj;
			if (localObj == null) throw new ObjectDisposedException("NetClock");
			RTKCheck();

			// Interrupt waits for the same lock as every other method before reaching the wrapper.
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				this.objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.InterruptAsync();
				return;
			} catch (TlsHandshake.MailException ce) {
				CheckCancelException(ce);
				throw new IPWorksException(ce, "NetClock");
			} finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}	

		/// <summary>
		/// Resets the component to its initial state.
		/// </summary>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Resets the component to its initial state.
		/// </summary>
		public async Task Reset (CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("NetClock");
			TlsHandshake.NtpClient localObj = this.obj;
			if (localObj == null) throw new ObjectDisposedException("NetClock");
			RTKCheck();

			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				this.objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.PrepareAsync();
				return;
			} catch (TlsHandshake.MailException ce) {
				CheckCancelException(ce);
				throw new IPWorksException(ce, "NetClock");
			} finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}	

		/// <summary>
		/// Handlers return Task so FireError can await each one before starting the next.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

	}
	
	internal class NetClockExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			TlsHandshake.ProductLicense lic = null;
			// Returning null makes LicenseManager.Validate throw. Every other path returns a
			// license object.
			if (context == null) return null;
			
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedKey = null;
				try{
					// At run time the key saved into the license context at build time takes
					// precedence. A failure to read it is treated as no saved key.
					savedKey = context.GetSavedLicenseKey(type, null);
				} catch(Exception) {}
				if (savedKey != null) {
					// The key is passed as bytes with a trailing NUL. Encoding.Default depends on
					// the platform, so the bytes can differ between runtimes.
					lic = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
					((NetClock) instance).RuntimeLicense = savedKey;
				}
				if (lic != null) return lic;
			}

			if (lic == null) {
				string key = null;
				int status = 0;
				try {
					key = TlsHandshake.LicenseHelper.GetRuntimeKey(43, type, ref status);
				} catch(Exception) {}
				if (key != null) {
					// Outside run time, the derived key is stored in the context so it can be
					// saved for later runtime use.
					context.SetSavedLicenseKey(type, key);
				}
			}
			return new TlsHandshake.ProductLicense(null);
		}
	}

// NetCode's event args again; the copy in NetCode.cs is built.
#if NETCLOCK_NETCODE_ARGS
	#region NetCodeErrorEventArgs

	public class NetCodeErrorEventArgs : AsyncEventArgs {

		internal string Charset;
		
		/// <summary>
		/// Filled by the component before the event fires. Handlers see them only through the
		/// read-only properties.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		public NetCodeErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {		}

		/// <summary>
		/// The error code that is returned.
		/// 
		/// This is a numeric indication of the error condition, as the server reports. Please see the error code list
		/// at the beginning of the chapter as well as the NetClock component specific error code list in the Error Codes
		/// chapter for more details (located at IPWorks/cppref/errors.html , for local PDF installations.)
		/// 
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// <summary>
		/// This is the human readable form of the error condition.
		/// 
		/// This is a human readable description of the error condition passed.
		/// 
		/// </summary>
		public string Description {
			get { return _Description; }
		}}

	#endregion

	#region NetCodeProgressEventArgs

	public class NetCodeProgressEventArgs : AsyncEventArgs {

		internal string Charset;

		/// <summary>
		/// Expected range 0 to 100, per the property summary below.
		/// </summary>
		internal int _PercentDone;

		public NetCodeProgressEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {		}

		/// <summary>
		/// Indicates the progress of the upload or download.
		/// 
		/// This parameter indicates the approximate percentage of the file or stream that has been downloaded or uploaded so far.
		/// It is a value between 0 and 100, so it should be used with caution, especially when it indicates a percentage close to 100%.
		/// This is because there may be more header or footer lines not reflected in the FileSize property, which can cause this parameter to
		/// reach 100% before the operation is complete.
		/// 
		/// </summary>
		public int PercentDone {
			get { return _PercentDone; }
		}
	}

	#endregion
#endif

}
