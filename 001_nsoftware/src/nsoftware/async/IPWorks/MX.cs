using System;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using TlsHandshake;

namespace nsoftware.@async.IPWorks 
{
	#region MX Class

	/// <summary>
	/// Used to query a DNS server for mail servers serving a domain.
	/// </summary>
	/// <remarks>
	///   <para>The MX component is used to query a DNS server for mail servers serving a given domain. Standard email addresses consists of both a mailbox (e.g. "user") and a domain (e.g. "example.com") part separated by the at sign (e.g. "user@example.com"). The MX component can query a DNS server for the addresses of the mail servers serving the given domain - by specifying a list of MailExchange records - and deliver the information via events.</para>
	///   <para>After setting the <see cref="DNSPort" /> and <see cref="DNSServer" /> so the component knows how to contact the DNS server, the input email address can be provided to the <see cref="Resolve(string)" /> method to start the query. If no exceptions are generated (or any other errors are triggered through the <see cref="OnError" /> event), the results of the query are provided in a series of <see cref="OnResponse" /> events. These events will indicate the address of one of the mail servers serving the domain, the order in which it was returned from the DNS server, the "precedence" value, and other properties. You can use these events to store the returned information in a database or similar.</para>
	///   <para>For example, to query for the mail server addresses serving example.com, first set the DNSServer property and DNSPort properties to the address and port of the DNS server (or use the default system property queried prior to setting DNSServer or DNSPort):</para>
	///   <para>!;mx1.domain1.example;</para>
	///   <para>Next, call the Resolve method indicating "example.com" as the address:</para>
	///   <para>!;example.com;</para>
	///   <para>If the query is successful, the OnResponse event will fire:</para>
	///   <para>Domain: "example.com"</para>
	///   <para>MailServer: "mail.example.com"</para>
	///   <para>Precedence: 10</para>
	///   <para>TimeToLive: 28737</para>
	///   <para>StatusCode: 0</para>
	///   <para>Description: "OK"</para>
	///   <para>Authoritative: false</para>
	/// </remarks>

	/// <event cref="MX.OnError">Fired when information is available about errors during data delivery. </event>
	/// <event cref="MX.OnResponse">This event is fired for each MailServer accepting email for the domain. </event>
	/// <example>[C#] E-mail Address and MX Lookup
    /// <code>
    /// // This sample demonstrates how to look up the mail exchange servers for an email address.
    /// using System;
    /// using System.Threading.Tasks;
    /// using nsoftware.IPWorks;
    /// 
    /// class MXDemo
    /// {
    ///   static async Task Main()
    ///   {
    ///     MX mx = new MX();
    /// 
    ///     // Set the hostname or IP address of a nameserver to use DNSServer. If this value
    ///     // is not set (""), the global DNS server from the system registry settings is used.
    ///     mx.DNSServer = "dns.example.com";
    /// 
    ///     mx.OnResponse += (o, e) => 
    ///     {
    ///       Console.WriteLine("MailServer: " + e.MailServer + " (" + e.Description + ")");
    ///       Console.WriteLine("  Precedence: " + e.Precedence);
    ///       Console.WriteLine("  Returned in " + e.TimeToLive + " seconds");
    ///     };
    /// 
    ///     mx.OnError += (o, e) => 
    ///     {
    ///       Console.WriteLine("Error \t" + e.ErrorCode + "\t" + e.Description);
    ///     };
    /// 
    ///     Console.WriteLine("Checking DNS: ('Q' to quit)");
    ///     string data;
    /// 
    ///     while(true)
    ///     {
    ///       data = Console.ReadLine();
    ///       if(data.ToUpper() == "Q"){
    ///         break;
    ///       }
    ///       try
    ///       {
    ///         // Query the DNS server    
    ///         await mx.Resolve(data);
    /// 
    ///       }
    ///       catch (IPWorksException ex)
    ///       {
    ///         Console.WriteLine("Error \t" + ex.Code + "\t" + ex.Message);
    ///       }
    ///     }
    ///   }
    /// }
    /// </code>
	/// </example>
	[System.ComponentModel.DefaultEvent("OnResponse")]
	[System.ComponentModel.LicenseProvider(typeof(MXExtraValues))]
	public class MX : System.ComponentModel.Component, IDnsResponseListener {
		/// <summary>
		/// Every property and method forwards to this client. It is null only if construction
		/// failed, and methods then report that as ObjectDisposedException.
		/// </summary>
		private DnsMxClient obj;
		private EventCallRunner syncObj;
		/// <summary>
		/// Runtime key from the constructor or the RuntimeLicense setter. RuntimeLicense may also
		/// derive and cache it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, RTKCheck does nothing for the rest of this instance's life.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Licence kept from plain validation. It is disposed and cleared in MyDispose.
		/// </summary>
		private License lob;
		private System.Threading.SynchronizationContext invoker;

		private static object GetHttpContext() {
			try {
				// Any exception is swallowed, so a failed lookup counts as no context and the
				// constructor takes the plain validation branch.
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
			}
			return null;
		}

		private static object GetHttpContextBase() {
			return null;
		}
		private static readonly object licenseManagerLock = new Object();
		private static object httpCtx = null;
		private void CheckCancelException(Exception e) {
			// This method preserves the original exception if it is a TaskCanceledException.
			while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}

		}

		
		/// <summary>
		/// Creates an instance of MX.
		/// </summary>
		public MX() : this(null, null) {
		}

		/// <summary>
		/// Creates an instance of MX with the given runtime license key.
		/// </summary>
		/// <param name="rtk">A runtime license key.</param>
		public MX(string rtk) : this(null, rtk) {
		}
		
		/// <summary>
		/// Creates an instance of MX.
		/// </summary>
		public MX(System.ComponentModel.IContainer container) : this(container, null) {
		}

	 /// <summary>
	 /// Shared with the EventCallRunner and taken by every public method. Event dispatch brackets
	 /// handlers with IncrementActive and DecrementActive on the same lock.
	 /// </summary>
	 private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

	/// <summary>
	/// Creates an instance of MX with the given container and runtime license key.
	/// </summary>
		/// <param name="container">An IContainer that will contain the component.</param>
		/// <param name="rtk">A runtime license key.</param>
		public MX(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				// Added to the container first, so the component is registered even if licence
				// validation below throws.
				container.Add(this);
			}
			try {
				// The runner and client refer to each other, so the runner's Context can only be
				// set once the client exists.
				syncObj = new EventCallRunner(objLock);
				obj = new DnsMxClient(this, syncObj);
				syncObj.Context = obj;
				obj._weG("IPWorks");
				obj._ONg("9785");
				// Matches the DefaultValue(60) declared on Timeout.
				obj.SetTimeout8(60);
			} catch (MailException ) {
			}
	
			// When this check passes, rtk_pass is set so RTKCheck never validates, and no licence
			// object is kept.
			if (LicenseChecker._oPE()) {
				rtk_pass = true;
				return;
			}
			
			// An explicit key is validated at once, so a bad key fails the constructor.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// Serialises the swap of the process-wide CurrentContext between threads.
				lock (typeof(LicenseManager)) {
					LicenseContext tempContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();				
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(MX), this);
					}
					catch (Exception ) {
					}
					finally {
						// Unlock happens before the context is restored, because a locked context
						// cannot be replaced.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = tempContext;
					}
				}
			}
			else {				
				// Runs MXExtraValues through the LicenseProvider attribute. A failed validation
				// throws out of the constructor.
				lob = LicenseManager.Validate(typeof(MX), this);
			}

		}
			/// <summary>
	/// Information about the component. Click to visit the product web page.
	/// </summary>
	[
		DefaultValue("IPWorks 2026 - www.nsoftware.example"),
		Editor("nsoftware.async.IPWorks.AboutMXTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
		Description("Information about the component. Click to visit the product web page."),
		ParenthesizePropertyName(true)
	]
	public string About { 
		get {
			return "IPWorks 2026 [Build 9785]";
		}
		// Assignments are ignored, so the designer can serialise the DefaultValue back without
		// effect.
		set { }
	}

	/// <summary>
	/// Runtime license key (derived automatically from the development license).
	/// </summary>
	[
		Category("MX"),
		DefaultValue(""),
		Description("Runtime license key (derived automatically from the development license)."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
	]
	public string RuntimeLicense {
		get { 
			// Returns the cached key. Otherwise it derives one once and caches it, and returns ""
			// rather than null when none can be derived.
			if ((rtk != null) && (rtk.Length > 0)) {
				return rtk;
			}
			else {
				try {
					int ipzLicStatus = 0;
					rtk = LicenseHelper._dqh(29, typeof(MX), ref ipzLicStatus);
				}
				catch (Exception ) {
				}
					return (rtk == null) ? "" : rtk;
			}
		}
		set { 
			// Null and empty are ignored. "-" first passes the check above and is then cleared, so
			// the next get derives the key again.
			if ((value != null) && (value.Length > 0)) {
				rtk = value;
			}
			if (value == "-") rtk = null;
		}
	}

	private bool disposed;
	
	private void RTKCheck() {
		// If validation throws, the flag stays false and the next call validates again.
		if (!rtk_pass) {
			LicenseHelper._wpF(29, typeof(MX), rtk);
			rtk_pass = true;
		}
	}

	
	private void MyDispose() {
		// Nulled so a second Dispose does not dispose the licence twice. The client is disposed on
		// every call.
		if (lob != null) { lob.Dispose(); lob = null; }
		if (obj != null) obj.Dispose();
	}

	/// <summary>
	/// Dispose method for the component.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
			if (!disposed) {
				disposed = true;
			}
		}
		finally {
			// Runs even if client disposal throws, so the container still removes the component.
			base.Dispose(disposing);
		}
	}
	/// <summary>
	/// Fired when information is available about errors during data delivery.
	/// </summary>
	/// <remarks>
	/// The MX component fires this event when information is available about errors during data delivery.
	/// </remarks>
	[Description("Fired when information is available about errors during data delivery.")]
	public event AsyncEventHandler<MXErrorEventArgs> OnError;
	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
		MXErrorEventArgs e;
		// Arguments are only built when a handler is subscribed, so nothing reaches the client
		// when there are no listeners.
		if (OnError != null) {
			e = new MXErrorEventArgs(cancellationToken);
			e.Charset = obj._fiE();
			e._ErrorCode = errorCode;
			e._Description = description;
			objLock.IncrementActive();
				try {
					// Handlers run one at a time in subscription order, each awaited before the
					// next. Cancellation is checked before each, so the remaining handlers are
					// skipped.
					Delegate[] handlers = OnError.GetInvocationList();
					for (int i = 0; i < handlers.Length; i++) {

						var handler = (AsyncEventHandler<MXErrorEventArgs>)handlers[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj._szI( _ex );
				}
				finally {
					objLock.DecrementActive();
				}
		}
	}
	/// <summary>
	/// This event is fired for each MailServer accepting email for the domain.
	/// </summary>
	/// <remarks>
	/// The component fires this event once for each mail exchange server returned by the DNS query. The URL of the mail server will be returned in the MailServer parameter, and the preference value for that mail server will be returned in the Precedence parameter. Lower values of the precedence parameter indicate preferred mail servers, with 0 being the most preferred. The "best" mail server at any given time is available via the MailServer property.
	/// </remarks>
	[Description("This event is fired for each MailServer accepting email for the domain.")]
	public event AsyncEventHandler<MXResponseEventArgs> OnResponse;
	///<exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public async Task FireResponse(int requestId, string domain, string mailServer, int precedence, int timeToLive, int statusCode, string description, bool authoritative, CancellationToken cancellationToken) {
		MXResponseEventArgs e;
		if (OnResponse != null) {
			e = new MXResponseEventArgs(cancellationToken);
			e.Charset = obj._fiE();
			e._RequestId = requestId;
			e._Domain = domain;
			e._MailServer = mailServer;
			e._Precedence = precedence;
			e._TimeToLive = timeToLive;
			e._StatusCode = statusCode;
			e._Description = description;
			e._Authoritative = authoritative;
			objLock.IncrementActive();
				try {
					Delegate[] handlers = OnResponse.GetInvocationList();
					for (int i = 0; i < handlers.Length; i++) {

						var handler = (AsyncEventHandler<MXResponseEventArgs>)handlers[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the Response event handler: " + ex.Message);
					await ReportEventError(_ex, cancellationToken);
					obj._szI( _ex);
				}
				finally {
					objLock.DecrementActive();
				}
		}
	}
		/// <summary>
		/// Raises OnError for a handler failure. It never sets Charset, never checks cancellation,
		/// and swallows every exception, so reporting cannot throw back into FireResponse.
		/// </summary>
		private async Task ReportEventError(MailException ex, CancellationToken cancellationToken) {
			MXErrorEventArgs args;
			if (OnError != null) {
				args = new MXErrorEventArgs(cancellationToken);
				args._ErrorCode = ex.GetErrorCode();
				args._Description = ex.GetErrorMessage();
				try {
					Delegate[] handlers = OnError.GetInvocationList();
					for (int i = 0; i < handlers.Length; i++) {
						var handler = (AsyncEventHandler<MXErrorEventArgs>)handlers[i];
						await InvokeHandler(() => handler(this, args));
					}
				}
				catch (Exception) {
				} // consume all exceptions as this indicates a coding flaw in the event handler for the error event (logic)
			}
		}
	
		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[
			Description("If set to a valid Control, all event calls are synchronized through it."),
			Browsable(true),
			DefaultValue(null)
		]
		public System.Threading.SynchronizationContext InvokeThrough 
		{ 
			get { return invoker; }
			set { invoker = value; }
		}
	
		private async Task InvokeHandler(Func<Task> invoke) {
			SynchronizationContext sc = invoker;
			// Posts to the context only when called from another context. On the target context
			// itself the handler runs inline, so no post has to wait on the current thread.
			if (sc != null && sc != SynchronizationContext.Current) {
				TaskCompletionSource<Task> posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously); // RunContinuationsAsynchronously enables the completion source to be set synchronously without the code below running synchronously.
				sc.Post(state => { 
					try { 
						// The handler's Task is stored as the result, and a synchronous throw is
						// stored as the exception, so either one surfaces at the await below.
						posted.TrySetResult(invoke());  // sets the result to the returned task
					} catch (Exception ex) {
						posted.TrySetException(ex);
					}; 
            	}, null);
				await await posted.Task; // The first await waits for the sync context to invoke the task and return the resulting task. The second await awaits the returned task. 
			} else {
            	await invoke();
			}
		}
		
	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[
	Description("Gets or sets an object that can be used to synchronize access to this component."),
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public object SyncRoot {
		get {
			// Both getter and setter forward to the client.
			return obj._ULh();
		}
		set {
			obj._rQi( value );
		}
	}
	
	
	/// <summary>
	/// This property includes the port where the DNS server is listening.
	/// </summary>
	/// <remarks>
	///   <para>Use this property to override the default DNS server port (53), useful for situations where the DNS server is listening on a non-standard port number.</para>
	/// </remarks>
	[
		Category("MX"),
		DefaultValue(53),
		Description("This property includes the port where the DNS server is listening."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public int DNSPort {
		get {
			// All property accessors wrap client failures in IPWorksException tagged "MX". Other
			// exceptions pass through unchanged.
			try {
				return obj.GetPort();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
		set {
			try {
				obj.SetPort(value);;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}
	
	/// <summary>
	/// This is the address of the DNS server.
	/// </summary>
	/// <remarks>
	///   <para>Use this property to override the default DNS server address, useful for situations where one or more special-purpose DNS servers exist on the network, or as a workaround in situations where the default DNS server cannot be queried via the system registry.</para>
	///   <para>This property can be set to either a hostname or a dotted-decimal IP address. For example:</para>
	///   <para>"192.168.1.10"</para>
	/// </remarks>
	[
		Category("MX"),
		DefaultValue(""),
		Description("This is the address of the DNS server."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public string DNSServer {
		get {
			try {
				return obj.GetServer();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
		set {
			try {
				obj.SetServer(value);;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}
	
	/// <summary>
	/// The current status of the component.
	/// </summary>
	[
		Category("MX"),
		DefaultValue(true),
		Description("The current status of the component."),
		ReadOnly(true),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public bool Idle {
		get {
			try {
				return obj.IsIdle();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}
	
	/// <summary>
	/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
	/// </summary>
	/// <remarks>
	///   <para>This property is useful in two cases:</para>
	///   <para>1. On multi-homed hosts, it can be used to specify the IP interface through which to make or receive connections.</para>
	///   <para>2. On non-multi-homed hosts, it can be used to specify a dynamic IP address by setting it to the address of the user-assigned IP interface; otherwise connections will use the machine's default IP address, which is usually statically assigned.</para>
	///   <para>This property should not be set when the application runs behind a firewall or across a NAT regardless of the location of the server or client. Additionally, this property should be set only when the target host and the local host are on the same network segment, for example, they are both part of the same intranet.</para>
	///   <para>If the property is set with a domain name, it may resolve to more than one address. In this case, the component will use the first resolved address that matches the RemoteHost's address family.</para>
	/// </remarks>
	[
		Category("MX"),
		DefaultValue(""),
		Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public string LocalHost {
		get {
			try {
				return obj.GetLocalHost();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
		set {
			try {
				obj.SetLocalHost(value);;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}
	
	/// <summary>
	/// This property includes the mail server with the lowest precedence value (lowest cost to reach).
	/// </summary>
	[
		Category("MX"),
		DefaultValue(""),
		Description("This property includes the mail server with the lowest precedence value (lowest cost to reach)."),
		ReadOnly(true),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public string MailServer {
		get {
			try {
				return obj.GetResultHost();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}
	
	/// <summary>
	/// This property identifies each request.
	/// </summary>
	/// <remarks>
	///   <para>This property is useful when making multiple requests at the same time. When the request is complete, the result will be fired along with its associated request identifier in RequestID in the events.</para>
	/// </remarks>
	[
		Category("MX"),
		DefaultValue(0),
		Description("This property identifies each request."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public int RequestId {
		get {
			try {
				// Reads the id that the next request will use. Setting it changes the id that
				// following events carry.
				return obj.GetNextRequestId();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
		set {
			try {
				obj.SetNextRequestId(value);;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}
	
	/// <summary>
	/// The status of the request is empty while in progress. This property is set to OK or to an error message upon completion.
	/// </summary>
	[
		Category("MX"),
		DefaultValue(""),
		Description("The status of the request is empty while in progress. This property is set to OK or to an error message upon completion."),
		ReadOnly(true),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	]
	public string Status {
		get {
			try {
				return obj.GetStatusText();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}
	
	/// <summary>
	/// This property includes the timeout for the component.
	/// </summary>
	/// <remarks>
	///   <para>If set to a positive value, the component will wait for the operation to complete before returning control.</para>
	///   <para>If set to -1 (infinite), the component will not time out.</para>
	/// </remarks>
	[
		Category("MX"),
		DefaultValue(60),
		Description("This property includes the timeout for the component."),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
	]
	public int Timeout {
		get {
			try {
				return obj.GetTimeout();;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
		set {
			try {
				obj.SetTimeout8(value);;
			}
			catch (MailException ex) {
				throw new IPWorksException(ex, "MX");
			}
		}
	}


	///<summary>
	///Sets a configuration setting for the component.
	///</summary>
	public Task<string> Config(string configurationString) {
		return Config(configurationString, CancellationToken.None);
	}
	///<exclude/>
	public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
		if (disposed) throw new System.ObjectDisposedException("MX");
		DnsMxClient localObj = obj;
		if (localObj == null) throw new System.ObjectDisposedException("MX");
		// These queries are answered before the licence check and the lock, so they work even when
		// the runtime key is invalid.
		if (configurationString == "NodeID") return NodeIdProvider._5ZC();
		if (configurationString == "BuildInfo") return "26.0.9785";
		if (configurationString == "MajorVersion") return "26";
		if (configurationString == "LicenseInfo") return LicenseHelper._EWg(29, typeof(MX), rtk, "");
		// The match ignores leading spaces and case, and requires '=' after the first character.
		// The licence helper is told before the setting is forwarded.
		if ((configurationString != null) && (configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase))  && (configurationString.IndexOf('=') > 0)) {
			LicenseHelper._GUh(rtk);
		}
		
		RTKCheck();
		// When the lock is not entered the call still proceeds, but it does not take the key or
		// hand the token to the client. It passes false when releasing.
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered)
				localObj._Uub(cancellationToken);
			return await localObj._YZf(configurationString);
		}
		catch (MailException ex) {
			// Cancellation is rethrown as-is. Only other client failures become IPWorksException.
			CheckCancelException(ex);
			throw new IPWorksException(ex, "MX");
		}
		finally {
			if (entered && !disposed)
				localObj._Uub(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}

	///<summary>
	///Processes events from the internal message queue.
	///</summary>
	///<remarks>
	///<para>The component records events in an internal message queue to ensure that none of them are lost while the main thread is invoking one of the component's methods.
	///The DoEvents method processes all events currently in the queue. If any of the events invokes a blocking method such as <see cref="MX.Config(string,CancellationToken)">MX.Config</see>, the component will process the blocking method call directly; then after the call completes, all events in the internal queue will be redelivered if the events are still relevant.
	///This ensures no events are  lost, but means that the DoEvents method can trigger reentrant behavior in the endpoint, especially if it is called while the user interface (UI) has been disabled to prevent reentrancy (a common practice).</para>
	///<para>For example, suppose an event handler invokes a method that triggers processing from the server (such as  <see cref="MX.Config(string,CancellationToken)">MX.Config</see> Authorization or <see cref="MX.Resolve(string,CancellationToken)">MX.Resolve</see>) and the endpoint attempts to process events before that method returns.
	///Before returning control, the method causes all events, including those that are still in progress, to be redelivered. If your event handler does not support that reentrant behavior, you could find that your events are not being handled correctly, even if you call the DoEvents method from outside of an existing event handler. 
	///</para>
	///</remarks>
	public Task DoEvents() {
		return DoEvents(CancellationToken.None);
	}
	///<exclude/>
	public async Task DoEvents(CancellationToken cancellationToken) {
		// Same disposal, licence and lock sequence as Config.
		if (disposed) throw new System.ObjectDisposedException("MX");
		DnsMxClient localObj = obj;
		if (localObj == null) throw new System.ObjectDisposedException("MX");
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered)
				localObj._Uub(cancellationToken);
			await localObj.StopAsync();
			return;
		}
		catch (MailException ex) {
			CheckCancelException(ex);
			throw new IPWorksException(ex, "MX");
		}
		finally {
			if (entered && !disposed)
				localObj._Uub(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}

	///<summary>
	///Interrupt the current method.
	///</summary>
	public Task Interrupt() {
		return Interrupt(CancellationToken.None);
	}
	///<exclude/>
	public async Task Interrupt(CancellationToken cancellationToken) {
		// Same disposal, licence and lock sequence as Config.
		if (disposed) throw new System.ObjectDisposedException("MX");
		DnsMxClient localObj = obj;
		if (localObj == null) throw new System.ObjectDisposedException("MX");
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered)
				localObj._Uub(cancellationToken);
			await localObj.InterruptAsync();
			return;
		}
		catch (MailException ex) {
			CheckCancelException(ex);
			throw new IPWorksException(ex, "MX");
		}
		finally {
			if (entered && !disposed)
				localObj._Uub(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}

	///<summary>
	///Reset the state of the component.
	///</summary>
	public Task Reset() {
		return Reset(CancellationToken.None);
	}
	///<exclude/>
	public async Task Reset(CancellationToken cancellationToken) {
		// Same disposal, licence and lock sequence as Config.
		if (disposed) throw new System.ObjectDisposedException("MX");
		DnsMxClient localObj = obj;
		if (localObj == null) throw new System.ObjectDisposedException("MX");
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered)
				localObj._Uub(cancellationToken);
			await localObj.PrepareAsync();
			return;
		}
		catch (MailException ex) {
			CheckCancelException(ex);
			throw new IPWorksException(ex, "MX");
		}
		finally {
			if (entered && !disposed)
				localObj._Uub(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}

	///<summary>
	///DNS-resolves the mail server(s) for the given email address.
	///</summary>
	///<remarks>
	///<para>The Resolve method is used to DNS-resolve the MX record(s) for the given email address. Each result will be delivered through an <see cref="MX.OnResponse">OnResponse</see> event.</para>
	///<para><b>Exceptions</b></para>
	///<para>If the mailbox part of the email address is not valid, an exception will be thrown.</para>
	///<para>If the mailbox part of the email address is valid, the component will make a blocking call until the response is received or a timeout occurs. Any errors after the response is received will be available in the <see cref="MX.OnError">OnError</see> event. For example, if the call completes with a non-zero StatusCode, an <see cref="MXResponseEventArgs">OnResponse</see> event will be fired with the Description parameter containing the cause of the error.</para>
	///</remarks>
	public Task Resolve(string emailAddress) {
		return Resolve(emailAddress, CancellationToken.None);
	}
	///<exclude/>
	public async Task Resolve(string emailAddress, CancellationToken cancellationToken) {
		if (disposed) throw new System.ObjectDisposedException("MX");
		DnsMxClient localObj = obj;
		if (localObj == null) throw new System.ObjectDisposedException("MX");
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered)
				localObj._Uub(cancellationToken);
			// The lookup is awaited while the lock is held, and OnResponse and OnError events for
			// it are raised during this await.
			await localObj.LookupAsync(emailAddress);
			return;
		}
		catch (MailException ex) {
			CheckCancelException(ex);
			throw new IPWorksException(ex, "MX");
		}
		finally {
			if (entered && !disposed)
				localObj._Uub(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}


		/// <summary>
		/// Handlers return a Task that the dispatcher awaits, so an async handler finishes before
		/// the next handler starts.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
	}

	#endregion

}
