/*
 * Wraps an SSL/TLS client engine as a designer-aware Component. Nearly every property and method
 * forwards to the SslEngine held in obj, which receives this instance and a shared lock object at
 * construction. The public but editor-hidden Fire methods raise the public events, optionally
 * marshalled onto the SynchronizationContext set in InvokeThrough. A runtime license key is
 * checked once per instance by RTKCheck before the Connected setter and each public method reach
 * the engine. Dispose releases the license object and the engine.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading;

using FtpClient;
using StringConverter = FtpClient.StringConverter;
using nsoftware.GardeLia;

namespace nsoftware.GardeLia {
	/// <exclude/>
	[System.ComponentModel.LicenseProviderAttribute(typeof(SslclientExtraValues))]
	[System.ComponentModel.DefaultEvent("OnSSLStatus")]
	public class Sslclient : System.ComponentModel.Component, IComponentCore, IEventSource, IComponentControl   { 

		#region Protected/Internal

		
		/// <summary>
		/// MyDispose runs first to release the license and engine; the finally makes sure
		/// Component.Dispose(bool) still runs even if engine disposal throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try 
			{
				MyDispose();
			}
			finally 
			{
				base.Dispose(disposing); 
			}
		}


		#endregion

		#region Fields

		/// <summary>
		/// Engine that does all connection work. Nearly every public member forwards to it and
		/// rethrows its EngineException2 as GardeLiaSslclientException.
		/// </summary>
		private SslEngine obj;
		/// <summary>
		/// Created in the constructor before the engine and passed to it; InvokeEvent locks on it
		/// and waits on it while a posted handler runs.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key: comes from the constructor argument or the RuntimeLicense setter,
		/// or is filled lazily by the RuntimeLicense getter. RTKCheck and Config's license queries
		/// read it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the default constructor path; MyDispose
		/// disposes it and clears it.
		/// </summary>
		private License lob;
		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when set, otherwise GetHttpContextBase's result; any exception becomes
		/// null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Key object for LicenseManager.LockContext and UnlockContext; the same object must unlock
		/// the context it locked. It is static, so every instance shares it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		#endregion

		#region Constructors and Finalizers

		/// <summary>
		/// The shorter constructors pass null for the container or key they lack, so all setup
		/// happens in the two-argument constructor.
		/// </summary>
		public Sslclient() : this(null, null) { }
		public Sslclient(string rtk) : this(null, rtk) { }
		public Sslclient(IContainer container) : this(container, null) { }
		/// <summary>
		/// Set only after LicenseHelper2.F returns, so the check runs at most once per instance; if
		/// F throws, the flag stays false and the next call tries again.
		/// </summary>
		private bool rtk_pass = false;
		public Sslclient(IContainer container, string rtk) {
			// Adding to the container first means disposing the container also disposes this
			// component.
			if (container != null) container.Add(this);
			// An EngineException2 from any setup call is caught, and construction goes on to
			// licensing with whatever settings had been applied.
			try {
				// Must exist before the engine is built, because the engine is handed this same
				// object.
				syncObj = new object();
				obj = new SslEngine(this, syncObj);
				obj.EU("GardeLia");
				obj.vv("8648");
				obj.Gb(new byte[0]);
				
				obj.pO(false);
				obj.GW(true);
				obj.mZ(0);
				obj.pb("");
				obj.GP(0);
				obj.XV(0);
				obj.nU(60);
			}
			catch (EngineException2 e) { }

			// Three licensing paths. An explicit key is stored and checked at once through
			// RTKCheck. With an HTTP context at run time, validation runs under a temporary
			// RuntimeLicenseContext and its exceptions are dropped. Otherwise
			// LicenseManager.Validate runs normally, throwing LicenseException when no valid
			// license exists, and the returned license is kept in lob.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// The lock on typeof(LicenseManager) serializes context swaps across threads.
				// LockContext keeps other code from changing CurrentContext meanwhile, and the
				// finally restores the saved context. The license returned on this path is not
				// stored in lob.
				lock (typeof(LicenseManager)) {
					LicenseContext currentContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Sslclient), this);
					}
					catch (System.Exception e) { }
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentContext;
					}
				}
			}
			else
				lob = LicenseManager.Validate(typeof(Sslclient), this);
		}

		#endregion

		#region Properties

		
		[Editor("nsoftware.GardeLia.AboutSslclientTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf" , "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("GardeLia 2022 - www.component-vendor.example")]
		public string About {
			// Always returns the fixed build string; the setter discards any value assigned.
			get { return "GardeLia 2022 [Build 8648]"; }
			set { }
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[Category("SSLClient")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A non-empty stored key is returned as is. Otherwise LicenseHelper2.d is asked for
			// one and its result is cached in rtk. An exception leaves rtk unchanged, and a null
			// key is returned as "".
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
			
				try {int tmp = 0;
					rtk = LicenseHelper2.d(11, typeof(Sslclient), ref tmp);
				} catch (System.Exception ex) { }
				
				return (rtk ?? "");
			}
			// A null or empty value leaves the current key in place. "-" is first stored and then
			// cleared to null, so the next getter call derives the key again. For example, setting
			// "-" and then reading runs LicenseHelper2.d once more.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}	
		}
		
		/// <summary>
		/// Called by the constructor when a key is given, by the Connected setter and at the start
		/// of each public method, so a key supplied later through RuntimeLicense is checked at
		/// first use.
		/// </summary>
		private void RTKCheck() {			
			if (!rtk_pass) {
				LicenseHelper2.F(11, typeof(Sslclient), rtk);
				rtk_pass = true;
			}
		}
		/// <summary>
		/// lob is cleared after disposal, so a second Dispose call does not dispose it twice.
		/// </summary>
		private void MyDispose(){			
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		
		#endregion

		#region Events

		/// <summary>
		/// Each Fire method follows one pattern. With no subscribers it does nothing. Otherwise it
		/// builds the args, with Charset taken from obj.pH(), the same value DataToSend and EOL use
		/// for string conversion. If InvokeThrough is set and the current SynchronizationContext is
		/// a different one, the handler runs through InvokeEvent; otherwise it runs inline. A
		/// handler exception is wrapped in an EngineException2 with code -1, passed to
		/// ReportEventError and stored on the engine, and does not escape the Fire method.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, SslclientConnectedEventArgs e);
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				SslclientConnectedEventArgs e = new SslclientConnectedEventArgs();
				e.Charset = obj.pH();

				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnConnected, e);
					}					
					else OnConnected(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(iex);
					obj.StoreEventError(iex);
				}
			}
		}
		public delegate void OnConnectionStatusHandler(object sender, SslclientConnectionStatusEventArgs e);
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				SslclientConnectionStatusEventArgs e = new SslclientConnectionStatusEventArgs();
				e.Charset = obj.pH();

				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnConnectionStatus, e);
					}					
					else OnConnectionStatus(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(iex);
					obj.StoreEventError(iex);
				}
			}
		}
		public delegate void OnDataInHandler(object sender, SslclientDataInEventArgs e);
		[Description("This event is fired when data (complete lines) come in.")]
		public event OnDataInHandler OnDataIn;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] text, bool EOL) {
			if (OnDataIn != null) {
				SslclientDataInEventArgs e = new SslclientDataInEventArgs();
				e.Charset = obj.pH();

				e._TextB = text;
				e._EOL = EOL;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnDataIn, e);
					}					
					else OnDataIn(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					ReportEventError(iex);
					obj.StoreEventError(iex);
				}
			}
		}
		public delegate void OnDisconnectedHandler(object sender, SslclientDisconnectedEventArgs e);
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				SslclientDisconnectedEventArgs e = new SslclientDisconnectedEventArgs();
				e.Charset = obj.pH();

				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnDisconnected, e);
					}					
					else OnDisconnected(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(iex);
					obj.StoreEventError(iex);
				}
			}
		}
		public delegate void OnErrorHandler(object sender, SslclientErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SslclientErrorEventArgs e = new SslclientErrorEventArgs();
				e.Charset = obj.pH();

				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					}					
					else OnError(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					// We can't report on this Error, so we use a silent ErrorHandler delegate instead.
					obj.StoreEventError(iex);
				}
			}
		}
		public delegate void OnReadyToSendHandler(object sender, SslclientReadyToSendEventArgs e);
		[Description("This event is fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend != null) {
				SslclientReadyToSendEventArgs e = new SslclientReadyToSendEventArgs();
				e.Charset = obj.pH();

				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnReadyToSend, e);
					}					
					else OnReadyToSend(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					ReportEventError(iex);
					obj.StoreEventError(iex);
				}
			}
		}
		public delegate void OnSSLServerAuthenticationHandler(object sender, SslclientSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				SslclientSSLServerAuthenticationEventArgs e = new SslclientSSLServerAuthenticationEventArgs();
				e.Charset = obj.pH();

				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnSSLServerAuthentication, e);
					}					
					else OnSSLServerAuthentication(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(iex);
					obj.StoreEventError(iex);
				}
				// Placed after the try/catch, so a value the handler set before throwing is still
				// returned.
				accept[0] = e._Accept;
			}
		}
		public delegate void OnSSLStatusHandler(object sender, SslclientSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				SslclientSSLStatusEventArgs e = new SslclientSSLStatusEventArgs();
				e.Charset = obj.pH();

				e._Message = message;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnSSLStatus, e);
					}					
					else OnSSLStatus(this, e);
				}
				catch (Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(iex);
					obj.StoreEventError(iex);
				}
			}
		}

		#endregion

		#region Event Helpers

		/// <summary>
		/// Calls OnError directly on the calling thread, bypassing InvokeThrough, with the code
		/// from ce.S() and the text from ce.e(); Charset is not set on these args.
		/// </summary>
		private void ReportEventError(EngineException2 ce) {
			if (OnError != null) {
				SslclientErrorEventArgs errArgs = new SslclientErrorEventArgs();
				errArgs._ErrorCode = ce.S();
				errArgs._Description = ce.e();
				OnError(this, errArgs);
			}
		}

		#endregion

		#region Invokers

		/// <summary>
		/// Null by default, which makes every event run inline on the thread that raises it.
		/// </summary>
		private SynchronizationContext invoker;
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			get {return invoker; }
			set { invoker = value; }
		}
		/// <summary>
		/// Post queues the handler on the target context and returns at once. This thread then
		/// keeps syncObj locked and polls ThreadWaiter2.by(syncObj, 10) until the captured finished
		/// flag is set. The flag is set in a finally, so a throwing handler also ends the wait.
		/// DynamicInvoke wraps handler exceptions in TargetInvocationException, so InnerException
		/// is taken. The handler's own exception is rethrown here, on the raising thread, where the
		/// Fire method's catch handles it.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post((obj) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}, null);
				while (!finished) {
					ThreadWaiter2.by(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion

		#region Public Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			// Both accessors go straight to the engine's u and mU, with no exception wrapping.
			get { return obj.u(); }
			set { obj.mU(value); }
		}

		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property enables or disables data reception (the DataIn event).")]
		[Category("SSLClient")]
		[Browsable(false)]
		public bool AcceptData {
			get {
				try {
					return obj.GetAcceptData();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.SetAcceptsData(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(false)]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the number of bytes actually sent after an assignment to DataToSend .")]
		[Category("SSLClient")]
		public int BytesSent {
			get {
				try {
					return obj.GetBytesSent();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property triggers a connection or disconnection.")]
		[Category("SSLClient")]
		public bool Connected {
			// The getter skips the license check; the setter runs RTKCheck before the engine sees
			// the new state.
			get {
				try {
					return obj.nm();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				RTKCheck();
				try {
					obj.pn(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a string of data to be sent to the remote host.")]
		[Category("SSLClient")]
		[Obsolete("Please use the SendBytes method or the SendText method instead.")]
		public byte[] DataToSendB {
			get {
				try {
					return new byte[0];
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					// The array is cloned, so the caller's later changes to it do not reach the
					// engine; null is passed through as null.
					obj.Ge(value != null ? (byte[])value.Clone() : null);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a string of data to be sent to the remote host.")]
		[Category("SSLClient")]
		public string DataToSend {
			get {
				try {
					return "";
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					// The string is turned into bytes with StringConverter.i and the engine's
					// obj.pH() value, as the EOL setter does.
					obj.Ge(StringConverter.i(value, obj.pH()));
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		/// <summary>
		/// value, offset and length go through ByteArrayHelper.u before reaching the engine, as in
		/// SetEOL and the three-argument SendBytes.
		/// </summary>
		public void SetDataToSend(byte[] value, int offset, int length) {
			try {
				obj.Ge(ByteArrayHelper.u(value, offset, length));
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[Category("SSLClient")]
		public byte[] EOLB {
			get {
				try {
					// Returns the engine's array without cloning, while the setter below stores a
					// clone.
					return obj.Nq();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.Gb(value != null ? (byte[])value.Clone() : null);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DefaultValue("")]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[Category("SSLClient")]
		public string EOL {
			get {
				try {
					// The string form converts the same bytes EOLB holds, using StringConverter.F
					// and i with obj.pH(); the constructor's empty array reads back as "".
					return StringConverter.F(obj.Nq(), obj.pH());
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.Gb(StringConverter.i(value, obj.pH()));
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		public void SetEOL(byte[] value, int offset, int length) {
			try {
				obj.Gb(ByteArrayHelper.u(value, offset, length));
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		[Category("SSLClient")]
		public Firewall Firewall {
			get {
				try {
					// Each read wraps the engine's FirewallSettings in a new Firewall object, or
					// returns null. Two reads therefore give different objects. The setter passes
					// the unwrapped settings, or null, back.
					FirewallSettings f = obj.qr();
					return f != null ? new Firewall(f) : null;
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.bV(value != null ? value.Unwrap() : null);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		/// <summary>
		/// By the ComponentModel ShouldSerialize convention, which is found by reflection even when
		/// private, the designer writes Firewall only when the getter returns non-null.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return Firewall != null; }

		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[Category("SSLClient")]
		public bool KeepAlive {
			get {
				try {
					return obj.np();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.pO(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("When set to True, this property ensures that connections are terminated gracefully.")]
		[Category("SSLClient")]
		public bool Linger {
			get {
				try {
					return obj.NP();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.GW(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("SSLClient")]
		public string LocalHost {
			get {
				try {
					return obj.pa();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.mf(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TCP port in the local host where the component binds.")]
		[Category("SSLClient")]
		public int LocalPort {
			get {
				try {
					return obj.pQ();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.mZ(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("This property indicates whether the component is ready to send data.")]
		[Category("SSLClient")]
		public bool ReadyToSend {
			get {
				try {
					return obj.GetReadyToSend();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(false)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the length of received data records.")]
		[Category("SSLClient")]
		public int RecordLength {
			get {
				try {
					return obj.GetRecordLength();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.SetRecordLength(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
		[Category("SSLClient")]
		public string RemoteHost {
			get {
				try {
					return obj.qi();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.pb(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the remote host.")]
		[Category("SSLClient")]
		public int RemotePort {
			get {
				try {
					return obj.qA();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.GP(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a special mode for line-oriented protocols.")]
		[Category("SSLClient")]
		public bool SingleLineMode {
			get {
				try {
					return obj.GetSingleLineMode();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.SetSingleLineMode(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Category("SSLClient")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// Same wrapping as Firewall: a new Certificate around the engine handle on
					// each read, with Unwrap() used on assignment.
					CertificateHandle s = obj.qc();
					return s != null ? new Certificate(s) : null;
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.Xr(value != null ? value.Unwrap() : null);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		/// <summary>
		/// The designer serializes this certificate only while one is set.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("SSLClient")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					// The client certificate uses the same wrap and unwrap pattern through the
					// engine's qN and XS.
					CertificateHandle s = obj.qN();
					return s != null ? new Certificate(s) : null;
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.XS(value != null ? value.Unwrap() : null);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }
		
		[Browsable(true)]
		[DefaultValue(SslclientSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("SSLClient")]
		public SslclientSSLProviders SSLProvider {
			get {
				try {
					// The enum travels to and from the engine as an int, cast both ways.
					return (SslclientSSLProviders) obj.qV();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.XV((int)value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The server certificate for the last established connection.")]
		[Category("SSLClient")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only; a new Certificate wraps the engine handle for the last
					// connection, or null.
					CertificateHandle s = obj.qP();
					return s != null ? new Certificate(s) : null;
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}
		/// <summary>
		/// Always false, so the designer never writes the server certificate.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }
		
		[Browsable(true)]
		[DefaultValue(60)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A timeout for the component.")]
		[Category("SSLClient")]
		public int Timeout {
			get {
				try {
					// The getter reads through the ITimeoutControl interface, while the setter
					// uses nU, the call the constructor makes with 60.
					return ((ITimeoutControl)obj).V();
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
			set {
				try {
					obj.nU(value);
				} catch (EngineException2 e) { throw new GardeLiaSslclientException(e);}
			}
		}


		#endregion

		#region Public Methods

		/// <summary>
		/// Like every public method below, this runs RTKCheck first, then forwards and converts
		/// EngineException2 into the wrapper exception.
		/// </summary>
		public void ChangeRecordLength(int recordLength) { RTKCheck();
			try {
				obj.ChangeRecordLength(recordLength);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public string Config(string configurationString) {
			// Four exact, case-sensitive queries are answered locally, before RTKCheck and without
			// the engine.
			if ("NodeID" == configurationString) return NodeIdentity.q();
			else if ("BuildInfo" == configurationString) return "22.0.8648";
			else if ("MajorVersion" == configurationString) return "22";
			else if ("LicenseInfo" == configurationString) return LicenseHelper2.xE(11, typeof(Sslclient), rtk, "");
			// Leading spaces are trimmed and the prefix is matched ignoring case. The '=' test
			// passes only for assignments, so "UseFIPSCompliantAPI=true" calls
			// LicenseHelper2.V(rtk), while a bare "usefipscompliantapi" query does not. Either way
			// the string then reaches DoConfig.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)
				&& configurationString.IndexOf('=') > 0)
				LicenseHelper2.V(rtk);
			RTKCheck();
			try {
				return obj.DoConfig(configurationString);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		/// <summary>
		/// Connects using the RemoteHost and RemotePort already set; ConnectTo passes host and port
		/// with the call.
		/// </summary>
		public void Connect() { RTKCheck();
			try {
				obj.DoConnect();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void ConnectTo(string host, int port) { RTKCheck();
			try {
				obj.ConnectTo(host,port);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void Disconnect() { RTKCheck();
			try {
				obj.DoDisconnect();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		/// <summary>
		/// Reached through the ITimeoutControl interface, as the Timeout getter is.
		/// </summary>
		public void DoEvents() { RTKCheck();
			try {
				((ITimeoutControl)obj).qT();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public string GetLine() { RTKCheck();
			try {
				return obj.GetLine();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void Interrupt() { RTKCheck();
			try {
				obj.DoInterrupt();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		/// <summary>
		/// PauseData and ProcessData forward to the engine's pause and resume operations and keep
		/// no state in this class.
		/// </summary>
		public void PauseData() { RTKCheck();
			try {
				obj.DoPauseData();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void ProcessData() { RTKCheck();
			try {
				obj.DoProcessData();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void Reset() { RTKCheck();
			try {
				obj.DoReset();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		/// <summary>
		/// Send and SendBytes forward the caller's array to different engine operations, with no
		/// copy made in this class.
		/// </summary>
		public void Send(byte[] text) { RTKCheck();
			try {
				obj.DoSend(text);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void SendBytes(byte[] data) { RTKCheck();
			try {
				obj.SendBytes(data);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}
		/// <summary>
		/// The slice goes through ByteArrayHelper.u, as in SetDataToSend.
		/// </summary>
		public void SendBytes(byte[] data, int offset, int lenData) { RTKCheck();
			try {
				obj.SendBytes(ByteArrayHelper.u(data, offset, lenData));
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void SendFile(string fileName) { RTKCheck();
			try {
				obj.DoSendFile(fileName);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void SendLine(string text) { RTKCheck();
			try {
				obj.DoSendLine(text);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		public void SendText(string text) { RTKCheck();
			try {
				obj.DoSendText(text);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		/// <summary>
		/// The cast to MessageStream sits inside the try, but an InvalidCastException for any other
		/// Stream type is not caught there and reaches the caller unwrapped. A null stream casts to
		/// null.
		/// </summary>
		public void SetReceiveStream(Stream receiveStream) { RTKCheck();
			try {
				obj.SetReceiveStream((MessageStream) receiveStream);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		/// <summary>
		/// The send-side counterpart of SetReceiveStream, with the same MessageStream cast and
		/// exception behavior.
		/// </summary>
		public void SetSendStream(Stream sendStream) { RTKCheck();
			try {
				obj.SetSendStream((MessageStream) sendStream);
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}

		/// <summary>
		/// Forwards to the engine's StartSSL after the license check.
		/// </summary>
		public void StartSSL() { RTKCheck();
			try {
				obj.StartSSL();
			} catch (EngineException2 e) { throw new GardeLiaSslclientException(e); }
		}
		#endregion
	}
}
