using System;
using System.ComponentModel;
using TlsHandshake;

namespace nsoftware.async.IPWorks {

	/// <summary>The ICMP component is used to send and receive ICMP packets.</summary>
	/// <remarks>
	///   The ICMP component is used to send and receive ICMP packets of any type as indicated by the user.
	///   
	///   Specify the <see cref="RemoteHost">RemoteHost</see> and the data you wish to send.
	///   To work with the data in a convenient way you should work with the overloads of Send.
	///   
	///   To receive data you must first call <see cref="Activate()">Activate</see>.
	///   Doing so will cause IPWorks to listen for inbound ICMP datagrams.
	///   To process incoming data, IPWorks will fire the <see cref="OnDataIn">OnDataIn</see> event.
	///</remarks>
	[DefaultEvent("OnReadyToSend")]
	[LicenseProvider(typeof(nsoftware.async.IPWorks.ICMPExtraValues))]
	public class ICMP : Component, IComponentHost, IEventSink {
		private static object GetHttpContext()
        {
		    // Any failure while probing for a context yields null, so the constructor falls
		    // through to plain license validation.
		    try {
                return httpCtx??GetHttpContextBase();
            }catch(Exception) {
                return null;
            }
        }
        private static object GetHttpContextBase()
        {
            return null;
        }
		
		//check for CancelException, it must be re-thrown by the layer if it appears up the inner exception chain.
		//If we don't do so that could simply appear for the caller as an IPWorksException, which is not formed to be treated precisely as a cancel.
		private void CheckCancelException(Exception e)
		{
			// Walks the whole InnerException chain, so a TaskCanceledException nested at any depth
			// is rethrown as itself. Without this the callers below would wrap it as
			// IPWorksException and hide the cancellation.
			for(Exception ex = e; ex!=null; ex = ex.InnerException)
				if(ex is System.Threading.Tasks.TaskCanceledException) throw ex;
		}

		/// <summary>
		/// Creates a new ICMP instance.
		/// </summary>
		public ICMP (
			) : this(null, null)
		{}
		/// <summary>
		/// Creates a new ICMP instance.
		/// </summary>
		public ICMP (
		    string rtk
		) : this(null, rtk)
		{}
		/// <summary>
		/// Creates a new ICMP instance.
		/// </summary>
		public ICMP (
			System.ComponentModel.IContainer container
			) : this(container, null)
		{}

		private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

		///<summary>Creates a new ICMP instance.</summary>
		public ICMP (System.ComponentModel.IContainer container, string rtk)
		{
			// Joining the container comes before any other setup, so the container holds the
			// instance even if later steps fail.
			if (container != null) container.Add(this);
			// Failures while seeding defaults are swallowed so construction still continues to the
			// license check.
			try {
				syncObj = new EventCallRunner(objLock);
				obj = new ObjectPair(this, syncObj);
				// The runner and the pair refer to each other, so Context is set only after both
				// exist.
				syncObj.Context = obj;
				obj.SetProductName("IPWorks");
					obj.SetBuildNumber("9785");
							// Seeds the defaults advertised by the DefaultValue attributes: 0 for
							// subtype, type and timeout, and an empty remote host.
							obj.SetIcmpCode(0);
					obj.SetIcmpType(0);
							obj.SetRemoteHost("");
					obj.SetTimeout8(0);
			}
			catch (MailException) {}
			// License sources are tried in a fixed order: the checker, then an explicit key, then
			// the runtime HTTP path, then plain validation. The first that applies returns.
			if (LicenseChecker.IsLicensed()) {
				rtk_pass = true;
				return;
			}
			// An explicit key is checked at once. If CheckRuntimeKey throws, rtk_pass stays false
			// because it is set only after the call.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			}
			if(GetHttpContext()!=null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode==LicenseUsageMode.Runtime)
			{
				// Swapping LicenseManager.CurrentContext affects the whole process, so the swap is
				// serialized on the LicenseManager type across every instance doing the same
				// thing.
				lock(typeof(System.ComponentModel.LicenseManager))
				{
					System.ComponentModel.LicenseContext savedLicenseContext;
					 savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
					try
					{
						// Forces runtime license validation for this check, whatever context the
						// host installed.
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext ();
						// not secure, but let's at least make sure it's in the mode we want
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The result of Validate is not kept in lob on this path, so MyDispose has
						// no license to dispose for instances built here.
						System.ComponentModel.LicenseManager.Validate(typeof(ICMP), this);
						return;
					}
					catch(Exception ) 
					{
								// can't really do anything in production (this constructor has to succeed)
								return;
					}
					finally
					{
						 // Unlocking must come before restoring CurrentContext, because
						 // LicenseManager throws InvalidOperationException when CurrentContext is
						 // set while the context is locked.
						 System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
						}
						
				}
			}
			// Reached when the component is not licensed, no key was given and the runtime HTTP
			// path did not apply. A failed validation throws out of the constructor, and the
			// returned license is held until MyDispose.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(ICMP), this);
		}

		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorks.AboutICMPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.componentvendor.example")]
		public string About
		{
			get { return "IPWorks 2026 [Build 9785]"; }
			// Assignments are discarded so designer-serialized values have no effect, and the
			// getter always returns the fixed text.
			set {}
		}

		[DefaultValue("")]
		[Category("ICMP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get
			{
				// A cached non-empty key wins over deriving one again.
				if (rtk != null && rtk.Length > 0){ return rtk; }
				try {
					int rt = 0;
					// Failures while deriving the key are ignored, and the getter returns an empty
					// string rather than null.
					rtk = LicenseHelper.GetRuntimeKey(16, typeof(ICMP), ref rt);
				}
				catch (Exception) {}
				return (rtk != null) ? rtk : "";
			}
			// Null or empty values are ignored and keep the current key. "-" is first stored and
			// then clears the key, so the next get derives it again.
			set { if(value!=null && value.Length>0) rtk=value; if(value=="-")rtk=null; }
		}

		/// <summary>
		/// Checks the runtime key at most once per instance. After one success every public method
		/// skips the check.
		/// </summary>
		private void RTKCheck()
		{
			if(!rtk_pass)
			{
				LicenseHelper.CheckRuntimeKey(16, typeof(ICMP), rtk);
				rtk_pass = true;
			}
		}

		private static readonly object licenseManagerLock = new object();
		private ObjectPair obj;
		private EventCallRunner syncObj;
		private bool disposed;
		private string rtk;
		private bool rtk_pass;
		private System.ComponentModel.License lob;

		private static object httpCtx = null;

		/// <summary>
		/// lob is nulled after disposal so a repeated Dispose does not dispose the license twice.
		/// obj is kept, so its Dispose runs on every call.
		/// </summary>
		private void MyDispose()
		{
			if(lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		///<summary>
		///This method releases allocated resources.
		///</summary>
		protected override void Dispose(bool disposing)
		{
			// MyDispose runs on every call, not just the first. The disposed flag only gates the
			// public methods.
			try {
				MyDispose();
				if( !this.disposed ) {
					this.disposed = true;
				}
			}
			finally {
				// Kept in finally so the Component base still does its own disposal even when
				// MyDispose throws.
				base.Dispose( disposing );
			}
		}

		/// <summary>This event is fired when a new ICMP messages come in.</summary>
		[Description("This event is fired when a new ICMP messages come in.")]
		public event AsyncEventHandler<ICMPDataInEventArgs> OnDataIn;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress, System.Threading.CancellationToken cancellationToken) {
			// Nothing is built or counted when no handler is attached.
			if (OnDataIn != null) {
				ICMPDataInEventArgs e = new ICMPDataInEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._MessageType = messageType;
				e._MessageSubType = messageSubType;
				e._MessageDataB = messageData;
				e._Checksum = checksum;
				e._SourceAddress = sourceAddress;
				// Handler execution is bracketed by IncrementActive and DecrementActive on the
				// same lock the public methods wait on. The finally block keeps the count balanced
				// on every exit.
				objLock.IncrementActive();
				try {
					// The invocation list is a snapshot, so handlers added or removed during
					// dispatch do not change this round. Handlers run one at a time, each awaited
					// before the next starts.
					Delegate[] invocationList = OnDataIn.GetInvocationList();
					for(int i = 0; i<invocationList.Length; i++)
					{
						AsyncEventHandler<ICMPDataInEventArgs> handler = (AsyncEventHandler<ICMPDataInEventArgs>)invocationList[i];
						// Once the token is canceled the remaining handlers are skipped. The
						// OperationCanceledException lands in the catch below and is wrapped like
						// any other handler failure.
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch(Exception ex) {
					// Error code -1 marks a failure inside a handler rather than in the component.
					MailException __ex = new MailException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					// OnError is told about the failure before it is rethrown, so error handlers
					// see it even if the caller does not catch it.
					await ReportEventError(__ex, cancellationToken);
					// This call is expected to throw, so nothing placed after it in this block
					// would run.
					obj.ThrowEventError(__ex); // will throw encapsulated object
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}
		/// <summary>Fired when information is available about errors during data delivery.</summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<ICMPErrorEventArgs> OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken) {
			// Failures in OnError handlers are wrapped and rethrown but not passed to
			// ReportEventError, so a failing error handler does not call back into OnError.
			if (OnError != null) {
				ICMPErrorEventArgs e = new ICMPErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					Delegate[] invocationList = OnError.GetInvocationList();
					for(int i = 0; i<invocationList.Length; i++)
					{
						AsyncEventHandler<ICMPErrorEventArgs> handler = (AsyncEventHandler<ICMPErrorEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch(Exception ex) {
					 MailException __ex = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.ThrowEventError(__ex); // will throw encapsulated object
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}
		/// <summary>This event is fired when the component is ready to send data.</summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event AsyncEventHandler<ICMPReadyToSendEventArgs> OnReadyToSend;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireReadyToSend(System.Threading.CancellationToken cancellationToken) {
			if (OnReadyToSend != null) {
				ICMPReadyToSendEventArgs e = new ICMPReadyToSendEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				objLock.IncrementActive();
				try {
					Delegate[] invocationList = OnReadyToSend.GetInvocationList();
					for(int i = 0; i<invocationList.Length; i++)
					{
						AsyncEventHandler<ICMPReadyToSendEventArgs> handler = (AsyncEventHandler<ICMPReadyToSendEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch(Exception ex) {
					MailException __ex = new MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					await ReportEventError(__ex, cancellationToken);
					obj.ThrowEventError(__ex); // will throw encapsulated object
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}
		/// <summary>
		/// Delivers a handler failure to OnError subscribers. Their own exceptions are swallowed so
		/// the original failure is what the caller sees.
		/// </summary>
		private async System.Threading.Tasks.Task ReportEventError(MailException ce, System.Threading.CancellationToken cancellationToken) {
			if (OnError != null) {
				ICMPErrorEventArgs args = new ICMPErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				// No cancellation check is made here, so every error handler runs even after the
				// token is canceled. Charset is not set on these args.
				try {
					Delegate[] invocationList = OnError.GetInvocationList();
					for(int i = 0; i<invocationList.Length; i++)
					{
						AsyncEventHandler<ICMPErrorEventArgs> handler = (AsyncEventHandler<ICMPErrorEventArgs>)invocationList[i];
						await InvokeHandler(() => handler(this, args));
					}
				}
				catch (Exception) {
				}
			}
		}
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		private System.Threading.SynchronizationContext invoker;
		/// <summary>
		/// Runs an event handler on the InvokeThrough context when one is set and the caller is not
		/// already on it; otherwise the handler runs inline on the current thread.
		/// </summary>
		private async System.Threading.Tasks.Task InvokeHandler(Func<System.Threading.Tasks.Task> invoke)
        {
			// Comparing against SynchronizationContext.Current skips the Post round trip when
			// already on the target context, so handlers run in place there.
			if (invoker is System.Threading.SynchronizationContext i && i != System.Threading.SynchronizationContext.Current) {
				// The completion source holds the handler's Task, not its result, because invoke()
				// only starts the handler. RunContinuationsAsynchronously keeps the awaiting code
				// below from resuming inline on the posting context's thread when TrySetResult is
				// called.
				System.Threading.Tasks.TaskCompletionSource<System.Threading.Tasks.Task> posted = new System.Threading.Tasks.TaskCompletionSource<System.Threading.Tasks.Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
				i.Post(state => {
					try {
						// A synchronous throw from invoke() never yields a Task, so it is captured
						// with TrySetException and rethrown at the outer await below.
						posted.TrySetResult(invoke());
					}
					catch (Exception e) {
						posted.TrySetException(e);
					}
				}, null);
				// The inner await waits for the posted callback to run. The outer await waits for
				// the handler's own Task to finish, so asynchronous faults surface here too.
				await (await posted.Task);
			}
			else
				await invoke();
		}
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }

		///<summary>This property indicates whether data reception is currently enabled.</summary>
		///<remarks>
		///This property controls whether the component places any arriving datagram into the incoming packet queue.  
		///If set to False, the component will discard all incoming datagrams.
		///</remarks>
		[Category("ICMP")]
		[Description("This property indicates whether data reception is currently enabled.")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AcceptData { get { 
			try
				{
				return obj.IsReceiving();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }
			}
		}

		///<summary>This property indicates whether the component is active.</summary>
		///<remarks>
		///This property can be used to determine whether the socket is currently active.  
		///</remarks>
		[Category("ICMP")]
		[Description("This property indicates whether the component is active.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Active { get { 
			try
				{
				return obj.IsActive();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }
			}
		}

		///<summary>If this property is set to True, it forces the socket to send data directly to the interface (no routing).</summary>
		///<remarks>
		///This property only applies to the WinSock on Win32.  
		///It does not apply to the POSIX Unix2 subsystem, since that subsystem does not support the flag that controls this behavior.
		///</remarks>
		[Category("ICMP")]
		[Description("If this property is set to True, it forces the socket to send data directly to the interface (no routing).")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DontRoute {
			get {
				try
				{
				return obj.GetDontRoute();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
			set {
				try
				{
				obj.SetDontRoute(value);

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
		}

		///<summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		///<remarks>			
		///		LocalHost specifies the name of the local host as it is to appear in the From field of all outgoing datagrams.
		///		
		///		If LocalHost is left blank, the IP Protocol Stack will assign a default host name.  This is the recommended setting unless the user has more than one IP address assigned to the local host, and wishes to use this feature to select the interface through which all IP I/O for this component should occur.
		///
		///</remarks>
		[Category("ICMP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try
				{
				return obj.GetLocalHost();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
			set {
				try
				{
				obj.SetLocalHost(value);

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
		}

		///<summary>This property is the subtype of the ICMP message (part of the ICMP header).</summary>
		///<remarks>
		///This property contains a numeric code that represents the subtype of the ICMP message.
		///The possible values depend on the message type (represented by the MessageType property.
		///</remarks>
		[Category("ICMP")]
		[Description("This property is the subtype of the ICMP message (part of the ICMP header).")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int MessageSubType {
			get {
				try
				{
				// MessageSubType is stored through the IcmpCode accessors, and MessageType through
				// the IcmpType accessors.
				return obj.GetIcmpCode();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
			set {
				try
				{
				obj.SetIcmpCode(value);

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
		}

		///<summary>This property includes the type of the ICMP message (part of the ICMP header).</summary>
		///<remarks>
		///This property contains a numeric code that represents the type of ICMP message that has been sent.
		///
		///In order to verify the success of your call to Send, you may wish to examine the returned type of the ICMP message.  
		///If it returns 3 (destination unreachable), the packet was not sent to its destination.
		///</remarks>
		[Category("ICMP")]
		[Description("This property includes the type of the ICMP message (part of the ICMP header).")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int MessageType {
			get {
				try
				{
				return obj.GetIcmpType();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
			set {
				try
				{
				obj.SetIcmpType(value);

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
		}

		///<summary>This property includes the address of the RemoteHost. Domain names are resolved to IP addresses.</summary>
		///<remarks>
		///This property includes the IP address of the remote host used in either sending or receiving.  
		///If a domain name is supplied, it will be resolved.
		///</remarks>
		[Category("ICMP")]
		[Description("This property includes the address of the RemoteHost. Domain names are resolved to IP addresses.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteHost {
			get {
				try
				{
				return obj.GetRemoteHostName();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
			set {
				try
				{
				obj.SetRemoteHost(value);

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
		}

		///<summary>This property specifies the timeout for the component.</summary>
		///<remarks>
		///This property indicates the timeout in seconds for the component.
		///
		///If a Timeout expires and no data has arrived, the component will return control to the caller. It will not fire an error event.
		///
		///If the Timeout expires and some data has arrived, the component will continue waiting for EOL (for a line-oriented component) or until the time expires (for a message-oriented component).  When the currently-set time expires, the component will return control to the caller.
		///
		///If Timeout is set to 0, the component will not time out. The component will block (if in blocking mode) until the event completes successfully or an error occurs.
		///
		///If Timeout is set to 0 and the component is in non-blocking mode, the method will return immediately. In this case, the FireError event will fire with a Description of "Operation would block," signifying that the specified method is still in progress.
		/// </remarks>
		[Category("ICMP")]
		[Description("This property specifies the timeout for the component.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try
				{
				return obj.GetTimeout();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
			set {
				try
				{
				obj.SetTimeout8(value);

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
		}

		///<summary>This property includes the time-to-live (TTL) value for the ICMP packets sent by the component.</summary>
		///<remarks>
		///This property includes the TTL value for the next datagram to be sent.  This property is not applicable when using Windows 9x operating systems.
		///
		///Computer networks are composed of many routers and gateways that connect different networks.  Every IP traffic (such as ICMP messages) will go through these routers in order to reach its destination.  
		///
		///Before sending the ICMP message, your computer will put the value of TimeToLive in the packet (in addition to other data).  
		///When a router is going to route this packet to the next hop, it will check this value; if the value is more than 1, it will decrement it by one, and route the packet to the next router/destination. If the value is 1, the packet will be discarded.  If the packet is discarded, an ICMP TTL Expired message will be sent back to the sender of the packet (specified in the response's SourceAddress)
		///
		///NOTE: ',Discarding' the packet, and, 'sending an ICMP TTL Expired message back to the sender' are two independent events, and neither of these is guaranteed.  For example, many firewalls will intentially block the first event, and many routers will disable the second event.  In this case, your ICMP client can disable the second event for you, so that the TTL Expired message is never sent back.
		///</remarks>
		[Category("ICMP")]
		[Description("This property includes the time-to-live (TTL) value for the ICMP packets sent by the component.")]
		[DefaultValue(0)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int TimeToLive {
			get {
				try
				{
				return obj.GetTimeToLive();

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
			set {
				try
				{
				obj.SetTimeToLive(value);

				}
			catch(MailException e1) { throw new IPWorksException(e1, "ICMP"); }

			}
		}

		#region Methods

		///<overloads>
		/// <summary>
		///  Turns the component into an active state.
		///</summary>
		/// <remarks>
		///Sets <see cref="Active">Active</see> to True.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task Activate(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			// obj is read once into a local so a concurrent change to the field cannot alter it
			// between the null check and its use below.
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			// The license is checked before waiting on the lock, so an unlicensed call fails
			// without queuing behind other work.
			RTKCheck();
			// The returned flag says whether this call entered the lock. The key, the token and
			// the release below all follow that flag.
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				// The token is set only when this call entered the lock, so a call that did not
				// enter leaves the current token in place.
				if (entered) localObj.SetCancellationToken(cancellationToken);
				// Any failure other than a nested cancellation comes back to the caller as
				// IPWorksException tagged "ICMP". The finally block resets the token to None, so a
				// later call does not inherit a canceled token. The reset is skipped once the
				// instance is disposed, and the lock is released whether or not this call entered
				// it.
				await localObj.ActivateAsync();
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered); }
		}
		///<overloads>
		///<summary>
		/// Activate this component.
		///</summary>
		///<remarks>
		///This method initializes the underlying stack.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task Activate()
		{
			return Activate(System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Set or retrieve component configuration settings.
		///</summary>
		/// <remarks>
		/// This method can be called with a single string to query the component's configuration state, or with a configuration string to apply to the component. 
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios
			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}

			// These exact, case-sensitive keys are answered here, before the license check and the
			// lock. They never reach the underlying object.
			if (configurationString == "NodeID")
			{
				// Machine-locked identifier used during licensing.
				// Note that this is not a security hash, and this value is not
				// sensitive.
				return NodeIdProvider.GetNodeId();
			}
			else if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			else  if (configurationString == "MajorVersion") {
				return "26";
			}

			else if (configurationString == "LicenseInfo"){
				return LicenseHelper.GetLicenseInfo(16, typeof(ICMP), rtk, "");
			}
			else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFipsMode(rtk);
			}

			// Every other configuration string needs a passed license check and the lock, like the
			// other methods.
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try{
				if (entered) localObj.SetCancellationToken(cancellationToken);
				return await localObj.ConfigAsync(configurationString);
			} catch (MailException _ex) { CheckCancelException(_ex) ; throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered); }
		}
		///<overloads>
		/// <summary>
		///  Set or retrieve component configuration settings.
		///</summary>
		/// <remarks>
		/// This method can be called with a single string to query the component's configuration state, or with a configuration string to apply to the component. 
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task<string> Config(string configurationString)
		{
			return Config(configurationString, System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Deactivates the component.
		///</summary>
		/// <remarks>
		///Sets <see cref="Active">Active</see> to False.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task Deactivate(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.DeactivateAsync();
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered); }
		}
		///<overloads>
		///<summary>
		/// Deactivate this component.
		///</summary>
		/// <remarks>
		///This method will deallocate memory allocated by the component.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task Deactivate()
		{
			return Deactivate(System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Processes events from the internal message queue.
		///</summary>
		/// <remarks>
		///This method checks the internal message queue for pending data and returns once it has processed all messages.  It will also process data that appears on the socket connections the component manages. The method will return immediately if there is no data in the queue or on any connected socket.  
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.StopAsync();
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered); }
		}
		///<overloads>
		///<summary>
		/// Processes events from the internal message queue.
		///</summary>
		/// <remarks>
		///This method checks the internal message queue for pending data and returns once it has processed
		///all messages.  It will also process any data that appears on the socket connections of the Component.
		///The method will return immediately if there are no messages in the queue and no data waiting on any connected sockets.
		///<br/><br/>
		///There is a small overhead with calling DoEvents too often.  The ideal situation is to call it when there is free processor time
		///and there is data either to be read or notifications queued.
		///<br/><br/>
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task DoEvents()
		{
			return DoEvents(System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Suspends the receiving of data.
		///</summary>
		/// <remarks>
		/// This method pauses the receiving of data by disabling listening to the bound port.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task PauseData(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.StopReceivingAsync();
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		///<summary>
		/// Suspends data reception.
		///</summary>
		/// <remarks>
		/// This method will suspend incoming datagrams until ResumeData is called.
		///This is done by disabling listening to the bound port.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task PauseData()
		{
			return PauseData(System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Processes one item from the internal event queue.
		///</summary>
		/// <remarks>
		///This method processes one event from the internal event queue.
		///It will return immediately if there are no events in the queue.  
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task ProcessData(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.StartReceivingAsync();
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		///<summary>
		/// Processes events from the internal message queue.
		///</summary>
		/// <remarks>
		///This method sequentially processes one message from the internal message queue.
		///If there are no messages or if any message processing itself puts more in the message queue,
		///ProcessData will return and not process those new messages.
		///<br/><br/>
		///There is a small overhead with calling ProcessData too often.  The ideal situation is to call 
		///it when there is free processor time and there is data either to be read or notifications queued.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task ProcessData()
		{
			return ProcessData(System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Resets the component to its initial state.
		///</summary>
		/// <remarks>
		///This method resets the component to its initial state.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.PrepareAsync();
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		///<summary>
		/// Reset the Component to its initial state.
		///</summary>
		/// <remarks>
		///This method resets the Component to its initial state.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task Reset()
		{
			return Reset(System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Finds the IP address for the specified host.
		///</summary>
		/// <remarks>
		///Call this method to resolve the IPv6 or IPv4 address of the host given in RemoteHost.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task ResolveRemoteHost(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.ReapplyRemoteHostAsync();
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		///<summary>
		/// Look up the address of a remote host.
		///</summary>
		/// <remarks>
		/// Returns the IP address of the remote host in RemoteHost.  If a domain name is supplied, it will be resolved and RemoteHost will reflect the true IP address.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task ResolveRemoteHost()
		{
			return ResolveRemoteHost(System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Send a string of text over the socket.  Bytes are sent immediately.
		///</summary>
		/// <remarks>
		///The ICMP component will send an ICMP packet to the specified host.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task Send(byte[] text, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendAsync(text);
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		///<summary>
		/// Send a text string to the remote host.
		///</summary>
		/// <remarks>
		/// Send the passed string of text by sending the indicated ICMP packet.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task Send(byte[] text)
		{
			return Send(text, System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Sends the byte array specified.
		///</summary>
		/// <remarks>
		///This method allows the user to send the supplied bytes over the socket connection. To leave the messageData
		///field empty, you must specify (0) for the lenData value. (ie. SendBytes(data, 0, 0))</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task SendBytes(byte[] data, int offset, int lenData, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("EICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("EICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				// A lenData of 0 sends an empty message body, per the remarks above.
				await localObj.SendRangeAsync(data, offset, lenData);
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		/// <summary>
		///  Sends the byte array specified.
		///</summary>
		/// <remarks>
		///This method allows the user to send the supplied bytes over the socket connection. To leave the messageData
		///field empty, set lenData to 0 (ie. SendBytes(data, 0, 0)).
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task SendBytes(byte[] data, int offset, int lenData)
		{
			return SendBytes(data, offset, lenData, System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Send a string of text over the socket.  Bytes are sent immediately.
		///</summary>
		/// <remarks>
		///The ICMP component will send an ICMP packet to the specified host.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task SendBytes(byte[] data, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendAllAsync(data);
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		///<summary>
		/// Send a data buffer to the remote host.
		///</summary>
		/// <remarks>
		///The ICMP component will send an ICMP packet to the specified host.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task SendBytes(byte[] data)
		{
			return SendBytes(data, System.Threading.CancellationToken.None);
		}
		///<overloads>
		/// <summary>
		///  Send a string of text over the socket.  Bytes are sent immediately.
		///</summary>
		/// <remarks>
		///The ICMP component will send an ICMP packet to the specified host.
		///</remarks>
		///</overloads>
		public async System.Threading.Tasks.Task SendText(string text, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ICMP");
			}
			var localObj = obj;  // to protect against nullification in multithreaded scenarios

			if (localObj == null)
			{
				throw new ObjectDisposedException("ICMP");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendTextAsync(text);
			} catch (MailException _ex) { CheckCancelException(_ex); throw new IPWorksException(_ex, "ICMP"); } finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
		}
		///<overloads>
		///<summary>
		/// Send text to the remote host.
		///</summary>
		/// <remarks>
		/// Sends a string payload of text to the remote host.
		///</remarks>
		///</overloads>
		public System.Threading.Tasks.Task SendText(string text)
		{
			return SendText(text, System.Threading.CancellationToken.None);
		}


		#endregion

		/// <summary>
		/// Handlers return a Task so each dispatch loop can await them one after another.
		/// </summary>
		public delegate System.Threading.Tasks.Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
	}

}
