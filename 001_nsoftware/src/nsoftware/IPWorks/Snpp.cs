#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Threading;
using norviNor;

namespace nsoftware.IPWorks {
	/// <summary>The Snpp component is used to send messages, or pages, to pagers that support the SNPP (Simple Network Paging Protocol).</summary>
	///
	/// <remarks>
	/// <para><b> Extending the current wireless coverage from thousands of miles to localized areas like in-building, hotels or hospitals, conference centers, and office buildings means that enterprises need a reliable means to distribute information cost-effectively.</b></para>
	/// <para>The <i>Snpp</i> component is used to send messages, or pages, to pagers that support the <i>SNPP</i> (Simple Network Paging Protocol).</para>
	/// <para>To send a message, first set the appropriate server name using the ServerName property. Set the PagerID property to the pager number and the Message property to the desired text. Note that the message can only be up to 240 characters long. The Send method can then be used to send the message. The Reset, Interrupt, and Disconnect methods are provided as means to properly close the connection to the SNPP server.</para>
	/// </remarks>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(IPWorks.SnppExtraValues))]
	public class Snpp : System.ComponentModel.Component, norviNor.Vas, norviNor.Val {
		
		private norviNor.VfV obj;
		private object syncObj;
		private static readonly object licenseManagerLock = new object();

		private string rtk;
		private global::System.ComponentModel.License lob;
		
		/// <summary>
		/// Any exception while looking up the context yields null, which sends the constructor down
		/// the plain Validate path.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (IPWorks.Snpp.httpCtx != null) ? IPWorks.Snpp.httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		static object httpCtx = null;

		private static object GetHttpContextBase() {
			return null;
		}

		public Snpp() 
			:this(null, null) { }

		public Snpp(string rtk) 
			:this(null, rtk) { }

		public Snpp(System.ComponentModel.IContainer container) 
			:this(container, null) { }

		// The RTKCheck() function checks only once for the presence of a runtime license key.
		private bool rtk_pass = false;

		public Snpp(System.ComponentModel.IContainer container, string rtk) {
			// Joining the container first means the container disposes this component even if the
			// setup below throws.
			if (container != null) container.Add(this);
			try {
				// The same object guards InvokeEvent's wait loop and is handed to the inner
				// object, so both sides lock on one instance.
				syncObj = new object();
				// Any VOw raised during this setup is swallowed, so a failed seed leaves the
				// component built and the licence steps below still run.
				obj = new norviNor.VfV(this, syncObj);
				obj.SD("IPWorks");
				((norviNor.VOn)obj).l("8668");
				// The calls below match the setters of CallerId, Message, PagerId, ServerName,
				// SSLProvider, SSLStartMode and Timeout, in that order. Each starts empty, with
				// provider 0, start mode 3 and a timeout of 60.
				obj.E("");
				obj.g("");
				obj.v("");
				obj.b("");
				obj.SI(0);
				obj.Sa(3);
				obj.TH(60);
			}
			catch (norviNor.VOw e) { }

			// An explicit runtime key skips LicenseManager entirely and is checked once through
			// RTKCheck.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes with any other code that swaps
				// CurrentContext, so two constructors cannot restore each other's context.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext prev = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// The replacement context must be installed before LockContext, because a
						// locked context cannot be changed until it is unlocked with the same key.
						System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(IPWorks.Snpp), this);
					} catch (System.Exception ) {
					} finally {
						// Unlock comes before restoring prev, since restoring CurrentContext while
						// it is still locked would fail. Both run even when Validate throws, and
						// that exception is dropped.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prev;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid licence is found,
				// so construction fails here. The returned License is kept so MyDispose can
				// release it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(IPWorks.Snpp), this);
			}
		}

		/// <summary>About component.</summary>
		/// <remarks>Information about the component. Click to visit the product web page.</remarks>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2022 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutSnppTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// The setter does nothing so designers can write the property back without error; the
			// value is fixed.
			get { return "IPWorks 2022 [Build 8668]"; }
			set { }
		}

		/// <include file='docs.xml' path='docs/Property[@name="RuntimeLicense"]/*' />
		[Browsable(false)]
		[Category("SNPP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// The key is fetched lazily and cached in rtk. Lookup failures are swallowed and an
			// empty string is returned instead of null.
			get { try { if ((rtk != null) && (rtk.Length > 0)) { return rtk; } else { int size = 0; rtk = norviNor.XTi.P(32, typeof(IPWorks.Snpp), ref size); } } catch (Exception e) { /* No license was found; do not report error here. */ } return (rtk != null) ? rtk : ""; }
			// Null and empty values leave the key unchanged. "-" is first stored (its length is 1)
			// and then cleared to null, which makes the getter look it up again.
			set { if ((value != null) && (value.Length > 0)) { rtk = value; } if (value == "-") rtk = null; }
		}	
		
		/// <summary>
		/// Runs the key check at most once per instance. rtk_pass is set only after XTi.v returns,
		/// so a throwing check is retried on the next call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				norviNor.XTi.v(32, typeof(IPWorks.Snpp), rtk);
				rtk_pass = true;
			}
		}
		/// <summary>
		/// lob is nulled after disposal so a second Dispose does not release it twice; obj is not
		/// nulled.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose runs even if releasing the licence or inner object throws.
		/// </summary>
		protected override void Dispose(bool disposing) { 
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#region Events

		/// <summary>Fired to indicate changes in the connection state.</summary>
		public delegate void OnConnectionStatusHandler(object sender, SnppConnectionStatusEventArgs e);
		
		/// <summary>This event is fired to indicate changes in the connection state.</summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		
		/// <summary>This method raises the OnConnectionStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			// With no subscriber, no event args are built and obj.ue is not called.
			if (OnConnectionStatus == null) return;

			SnppConnectionStatusEventArgs e = new SnppConnectionStatusEventArgs();
			// Charset is copied into the args so later conversions of raw fields, such as
			// CertEncoded, use the component's encoding.
			e.Charset = obj.ue();
			 
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;

			try{
				// Marshalling happens only when InvokeThrough is set and differs from the current
				// context. Calling inline on the invoker's own thread avoids blocking that thread
				// while waiting for its own posted callback.
				if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
					InvokeEvent((Delegate)OnConnectionStatus, e);
				}
				else this.OnConnectionStatus(this, e);
			}catch(Exception ex){
				// Handler exceptions are wrapped with code -1, reported to OnError and then passed
				// to obj.uM, so they do not escape into the caller of FireConnectionStatus.
				norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message); ;
				ReportEventError(ce);obj.uM(ce);
			}
		}

		/// <summary>Fired when information is available about errors during data delivery.</summary>
		public delegate void OnErrorHandler(object sender, SnppErrorEventArgs e);
		
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		/// <summary>This method raises the OnError event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null) return;

			SnppErrorEventArgs e = new SnppErrorEventArgs();
			e.Charset = obj.ue();
			 
			e._ErrorCode = errorCode;
			e._Description = description;

			try{
				if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
					InvokeEvent((Delegate)OnError, e);
				}
				else this.OnError(this, e);
			}catch(Exception ex){
				norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message); ;
				// A failing OnError handler is not routed back through ReportEventError, which
				// would raise OnError again from its own failure.
				obj.uM(ce);
			}
		}		

		/// <summary>Fired when a command is sent, and when a reply is received from the server.</summary>
		public delegate void OnPITrailHandler(object sender, SnppPITrailEventArgs e);
		
		/// <summary>This event traces the commands sent to the server, and the respective replies.</summary>
		[Description("This event traces the commands sent to the server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		
		/// <summary>This method raises the OnPITrail event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail == null) return;

			SnppPITrailEventArgs e = new SnppPITrailEventArgs();
			e.Charset = obj.ue();
			 
			e._Direction = direction;
			e._Message = message;

			try{
				if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
					InvokeEvent((Delegate)OnPITrail, e);
				}
				else this.OnPITrail(this, e);
			}catch(Exception ex){
				norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message); ;
				ReportEventError(ce);obj.uM(ce);
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		public delegate void OnSSLServerAuthenticationHandler(object sender, SnppSSLServerAuthenticationEventArgs e);
		
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		
		/// <summary>This method raises the OnSSLServerAuthentication event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication == null) return;

			SnppSSLServerAuthenticationEventArgs e = new SnppSSLServerAuthenticationEventArgs();
			e.Charset = obj.ue();
			 
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// Only accept[0] is read and written back, so callers must pass an array of at least
			// one element.
			e._Accept = accept[0];

			try{
				if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
					InvokeEvent((Delegate)OnSSLServerAuthentication, e);
				}
				else this.OnSSLServerAuthentication(this, e);
			}catch(Exception ex){
					norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message); ;
ReportEventError(ce);obj.uM(ce);
			}
			// The handler's decision is copied back into the caller's array, even when the handler
			// threw.
			accept[0] = e._Accept;
		}

		/// <summary>Fires when secure connection progress messages are available.</summary>
		public delegate void OnSSLStatusHandler(object sender, SnppSSLStatusEventArgs e);
		
		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		
		/// <summary>This method raises the OnSSLStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus == null) return;

			SnppSSLStatusEventArgs e = new SnppSSLStatusEventArgs();
			e.Charset = obj.ue();
			 
			e._Message = message;

			try{
				if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
					InvokeEvent((Delegate)OnSSLStatus, e);
				}
				else this.OnSSLStatus(this, e);
			}catch(Exception ex){
				norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message); ;
				ReportEventError(ce);obj.uM(ce);
			}
		}		
		#endregion

		/// <summary>
		/// Raises OnError directly on the current thread, bypassing InvokeThrough, using the
		/// wrapped error's code and text. Charset is left unset.
		/// </summary>
		private void ReportEventError(norviNor.VOw ce)	{
			if(OnError != null)
			{
				SnppErrorEventArgs e = new SnppErrorEventArgs();
				e._ErrorCode = ce.P();
				e._Description = ce.h();
				 
				// An exception from this OnError call is not caught here and propagates out of the
				// Fire method's catch block.
				this.OnError(this, e);
			}
		}

		/// <summary>
		/// Null, the default, makes every event run on the thread that raised it.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}	

		private SynchronizationContext invoker;
		/// <summary>
		/// Blocks the raising thread until the posted handler has run on the invoker's context, so
		/// handlers may change event args (such as Accept) before the raiser reads them.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			// Holding syncObj for the whole wait serializes marshalled events, so only one is in
			// flight at a time.
			lock(syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// finished is set in finally, so a throwing handler still releases the wait loop.
				invoker.Post(new SendOrPostCallback((object obj) => {
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}), null);

				// Polls in steps of 10 through VOl.g on syncObj until the callback reports
				// completion.
				while(!finished) {
					norviNor.VOl.g(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return ((norviNor.VOn)obj).E(); } set { obj.pT(value); } }

		/// <include file='docs.xml' path='docs/Property[@name="CallerId"]/*' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SNPP")]
		[Description("The identifier of the caller.")]
		[DefaultValue("")]
		public string CallerId { 
			// Every property wraps the inner VOw in IPWorksSnppException, so callers only see the
			// public exception type.
			get { try { return obj.s(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.E(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>Used to send additional commands directly to the server.</summary>
		/// <remarks><para>Some SNPP servers may understand different commands. If your server supports commands not explicitly specified by the SNPP.Send method, they can be passed to the server through this property.</para></remarks>
		[Obsolete("Please use the SendCommand method instead.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SNPP")]
		[Description("Used to send additional commands directly to the server.")]
		[DefaultValue("")]
		public string Command { 
			// The getter always returns an empty string; setting the value hands it to obj.Dl.
			get { try { return ""; } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.Dl(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>Shows whether the component is connected.</summary>
		/// <remarks>This property shows whether the Snpp component is connected.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SNPP")]
		[Description("This shows whether the component is connected.")]
		[DefaultValue(false)]
		public bool Connected { 
			get { try { return obj.TB(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.ua(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>A set of properties related to firewall access.</summary>
		/// <remarks>
		/// <para>If applicable, this property indicates that a firewall is present and specifies the firewall type, host name/IP, and port, as well as optional user authentication information.</para>
		/// <para>It is the responsibility of the caller to set the properties of this type correctly.</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall { 
			// A fresh Firewall wrapper is built on each read, so changes to a returned instance
			// reach obj only if the inner Xyh object is shared.
			get { try { norviNor.Xyh retVal = obj.Xp(); return (retVal == null) ? null : new Firewall(retVal); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			// Null is passed through as null rather than wrapped.
			set { try { obj.yr(value != null ? value.Unwrap() : null); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}
		/// <summary>
		/// The designer serializes Firewall only when the getter returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return (this.Firewall != null); }
		/// <summary>The current status of the component.</summary>
		/// <remarks>This property shows whether or not the Snpp component is idle.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		public bool Idle { 
			get { try { return obj.N(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>The last reply from the server.</summary>
		/// <remarks>The last reply from the server.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("The last reply from the server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LastReply { 
			get { try { return obj.h(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}
		/// <include file='docs.xml' path='docs/Property[@name="LocalHost"]/*' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SNPP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		public string LocalHost { 
			get { try { return obj.To(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.pX(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>The message being sent (alphanumeric).</summary>
		/// <remarks>This property is the actual alphanumeric message being sent.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("The message being sent (alphanumeric).")]
		[DefaultValue("")]
		public string Message { 
			get { try { return obj.t(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.g(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>The identifying number of the pager to send a message to.</summary>
		/// <remarks>This property is the identifying number of the pager that the message will be delivered to.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("The identifying number of the pager to send a Message to.")]
		[DefaultValue("")]
		public string PagerId { 
			get { try { return obj.j(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.v(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>The name or address of the SNPP server.</summary>
		/// <remarks>This property shows the name or IP address of the SNPP server to connect to.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("The name or address of the SNPP server.")]
		[DefaultValue("")]
		public string ServerName { 
			get { try { return obj.g(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.b(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>The server port for SNPP (default 444).</summary>
		/// <remarks>This property shows the port that the Snpp component is connected to on the SNPP server. The default port used for SNPP is 444, but this can be changed if the server is using a non-standard port.</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SNPP")]
		[Description("The server port for SNPP (default 444).")]
		[DefaultValue(444)]
		public int ServerPort { 
			get { try { return obj.l(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.s(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		/// <remarks>
		/// When connecting to an SSL server, through either implicit or explicit SSL, this specifies a certificate that will be unconditionally accepted, without any further validation (even if
		/// SSLAcceptServerCert has a value).
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SNPP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert { 
			// Each read wraps the current Xcn in a new Certificate, or returns null when none is
			// set.
			get { try { norviNor.Xcn retVal = obj.Xr(); return  (retVal == null) ? null : new Certificate(retVal); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.SH( (value==null) ? (norviNor.Xcn) null : value.Unwrap()  ); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return (this.SSLAcceptServerCert != null); }

		/// <summary>The certificate to be used during SSL negotiation.</summary>
		/// <remarks>
		/// This property contains the SSL certificate that will be presented to the remote host for authentication whenever an SSL-enabled connection is made to the host.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert { 
			get { try { norviNor.Xcn retVal = obj.XV(); return  (retVal == null) ? null : new Certificate(retVal); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.SJ( (value==null) ? (norviNor.Xcn) null : value.Unwrap()  ); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return (this.SSLCert != null); }

		/// <summary>Whether TLS/SSL is enabled.</summary>
		/// <remarks>
		/// Whether TLS/SSL is enabled or not. Set this to true to enable TLS/SSL. 
		/// If SSLStartMode is Snpp::sslImplicit, this is set to true and cannot be changed.
		/// This property is not available at design time.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SNPP")]
		[Description("Whether TLS/SSL is enabled.")]
		[DefaultValue(false)]
		public bool SSLEnabled { 
			get { try { return obj.py(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.Sf(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>This specifies the SSL/TLS implementation to use.</summary>
		/// <remarks>
		/// This setting specifies the SSL/TLS implementation to use. It can have one of the following values:
		///
		/// <ul>
		/// <li>spAutomatic (default) If available, the system SSL implementation is used. Otherwise, the internal implementation is used.</li>
		/// <li>spSystem The system's SSL implementation is used (PlatformNotSupportedException thrown if not available on the current system). In this mode, the OS-specific certificate store is used automatically.</li>
		/// <li>spInternal The internal SSL implementation is used. On some platforms runtime dependencies may be required when using the internal implementation (DllNotFoundException will be thrown if a required dependency is not found on the system).</li>
		/// </ul>
		///
		/// <div class="alert alert-warn"><b>Note:</b><br/>When using 
		/// the system SSL provider, certain OS specific behaviors (e.g. configuration, certificate stores) are inherited 
		/// from the OS and subsequently from the system implementation being used.   
		/// Both the system SSL provider and the internal implementation are backed by OS or
		/// built-in cryptographic modules that are FIPS 140 validated.  These validations do not require separate licensing and can be used freely.  
		/// For more information regarding how FIPS 140-2 compliant cryptography is provided and how to enable it, please see the product documentation.</div>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(SnppSSLProviders.sslpAutomatic)]
		public SnppSSLProviders SSLProvider {
			get { try { return (SnppSSLProviders)obj.Xa(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			// The enum is passed as its integer value, so enum member values must stay aligned
			// with obj.SI.
			set { try { obj.SI((int) value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>The server certificate for the last established connection.</summary>
		/// <remarks>
		/// This property includes the certificate (chain) presented by the server.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		public Certificate SSLServerCert { 
			get { try { norviNor.Xcn retVal = obj.XG(); return  (retVal == null) ? null : new Certificate(retVal); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>
		/// The server certificate is read-only runtime state, so it is never serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>Determines how the component starts the SSL negotiation.</summary>
		/// <remarks>
		/// This property determines how the component starts the SSL negotiation. When this property is set to sslNone, SSL/TLS will be disabled.
		/// Set this property to sslImplicit for implicit SSL, sslStartTLS for explicit SSL (i.e. via the STARTTLS command). 
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		[DefaultValue(SnppSSLStartModes.sslNone)]
		public SnppSSLStartModes SSLStartMode {
			get { try { return (SnppSSLStartModes)obj.pS(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			// Passed as an integer, like SSLProvider, and the constructor's default of 3 goes
			// through this same setter.
			set { try { obj.Sa((int) value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <summary>A timeout for the component.</summary>
		/// <remarks>
		/// <para>This property includes a timeout for the component.  If the Timeout is set to a positive value, the component will wait for the operation to complete before returning control.</para>
		/// <para>The Timeout property is set to 60 by default.</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SNPP")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout { 
			get { try { return ((norviNor.XrO)obj).t(); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
			set { try { obj.TH(value); } catch(norviNor.VOw ex) { throw new IPWorksSnppException(ex); } }
		}

		/// <include file='docs.xml' path='docs/Method[@name="Config(configurationString)"]/*' />
		public string Config(string configurationString) {
			// These four keys are matched exactly and case-sensitively, and they return before
			// RTKCheck and before obj is consulted.
			if (configurationString == "NodeID") return norviNor.Xec.g();
			if (configurationString == "BuildInfo") return "22.0.8668";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return norviNor.XTi.i(32, typeof(IPWorks.Snpp), rtk, "");
			// An empty trim array trims whitespace. The match is a case-insensitive prefix that
			// needs an '=' after the first character, so "UseFIPSCompliantAPI" alone does not call
			// XTi.Y.
			if (configurationString != null && configurationString.TrimStart(new char[] { }).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				norviNor.XTi.Y(rtk);
			}
			// Every other key, including the FIPS setting after XTi.Y, runs the key check before
			// reaching obj.TV.
			RTKCheck();
			try { 
				return obj.TV(configurationString);
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}

		/// <summary>Connects to the server.</summary>
		/// <remarks>
		/// Connection to the SNPP server.  Connect to the server, upon connection you may send messages.
		/// </remarks>
		public void Connect() {
			// Each operation runs the key check first, so a bad runtime key fails before any
			// network activity.
			RTKCheck();
			try { obj.Tr();
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}

		/// <summary>Disconnects from the server.</summary>
		/// <remarks>
		/// Properly disconnects from the SNPP server.  This should be called when your transmission is complete.
		/// </remarks>
		public void Disconnect() {
			RTKCheck();
			try { obj.TS();
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}

		/// <include file='docs.xml' path='docs/Method[@name="DoEvents()"]/*' />
		public void DoEvents() {
			RTKCheck();
			try { obj.Ug();
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}

		/// <summary>Interrupts a server operation.</summary>
		/// <remarks>
		/// Interrupts any current server operations and clears Idle properties, but does not close the connection.
		/// </remarks>
		public void Interrupt() {
			RTKCheck();
			try { obj.IL();
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}

		/// <summary>Clears all the properties to their default values.</summary>
		public void Reset() {
			RTKCheck();
			try { obj.IT();
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}

		/// <summary>Sends a message to the pager.</summary>
		/// <remarks>
		/// This method sends the alphanumeric message in the Message property to the pager specified by the PagerID property.
		///
		///
		/// Connect to the SNPP server, specify the PagerID and Message properties, call Send to send the message, Disconnect when you are done sending messages.
		/// </remarks>
		public void Send() {
			RTKCheck();
			// Sends whatever Message and PagerId currently hold; the component does not check
			// their content here.
			try { obj.m();
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}

		/// <include file='docs.xml' path='docs/Method[@name="SendCommand(command)"]/*' />
		public void SendCommand(string command) {
			RTKCheck();
			// Goes through obj.l, not obj.Dl as the Command setter does.
			try { obj.l(command);
			} catch (norviNor.VOw ex) { throw new IPWorksSnppException(ex); }
		}
	}
}
#pragma warning restore 1591
