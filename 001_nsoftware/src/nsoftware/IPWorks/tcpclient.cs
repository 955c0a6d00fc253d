/*
 * Wraps one socket session object (obj) in a designer-friendly TCP client component. Most
 * properties and methods forward straight to that session and rethrow its native exceptions as the
 * component's own exception type, tagged "TCPClient". The constructor sets the session's defaults
 * and then validates a license, either from a runtime key or through LicenseManager. The session
 * calls back into the public Fire methods, which build event arguments and run subscribers either
 * directly or marshalled through a SynchronizationContext. Exceptions from handlers are sent to
 * the Error event and back to the session. Public methods run RTKCheck before they touch the
 * session; property accessors do not.
 */
using System.ComponentModel;
using System.Threading;
using System;

namespace nsoftware.IPWorks {
	[DefaultEvent("OnSSLStatus")]
	[LicenseProviderAttribute(typeof(TCPClientExtraValues))]
	public class TCPClient : Component, CertificateTools.ITcpClientService, CertificateTools.ILineEventListener, CertificateTools.ISslEventListener {
		/// <summary>
		/// Every property and method forwards to this session; it is created once in the
		/// constructor and disposed in MyDispose.
		/// </summary>
		private CertificateTools.TcpSocketSession obj;
		/// <summary>
		/// Lock shared by the session and InvokeEvent, so marshalled event dispatch and session
		/// work take the same monitor.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key; it is set by the constructor, by the RuntimeLicense setter, or when
		/// the getter derives one.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true after the first RTKCheck that does not throw; later checks are then
		/// skipped.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// License returned by LicenseManager.Validate on the plain constructor path; it stays null
		/// on the runtime-key path.
		/// </summary>
		private License lob;
		/// <summary>
		/// When set, events raised on another context are posted here; when it is null, handlers
		/// run on the raising thread.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// Returns httpCtx if it is set, otherwise the base lookup's result; any exception during
		/// the lookup gives null, so the constructor falls back to ordinary validation.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return (null);
			}
		}
		
		private static object GetHttpContextBase() {
			return null;
		}
		
		/// <summary>
		/// Each shorter constructor chains to the full one, passing null for any missing container
		/// or key.
		/// </summary>
		public TCPClient() : this(null, null) {}
		public TCPClient(string rtk) : this(null, rtk) {}
			
		public TCPClient(IContainer container) : this(container, null) {}
		
		/// <summary>
		/// Registers with the container, sets the session defaults, then picks one of three license
		/// paths; any one path ends the constructor.
		/// </summary>
		public TCPClient(IContainer container, string rtk) {
			if (container != null) {
				// Adding to the container lets the container dispose this component along with
				// itself.
				container.Add(this);
			}
			// A NativeException raised while the session is built or configured is swallowed, so
			// construction continues to licensing with obj possibly partly set up.
			try {
				syncObj = new object();
					obj = new CertificateTools.TcpSocketSession(this, syncObj);
					obj.SetProductName("IPWorks");
					obj.SetBuildNumber("9785");
					// An empty EOL buffer at start, so incoming data is not split into lines until
					// EOL is set.
					obj.SetCommandBuffer(new byte[0]);
					obj.SetTcpKeepAlive(false);
					obj.SetLinger(true);
					obj.SetLocalPort(0);
					obj.SetRemoteHost("");
					obj.SetRemotePort(0);
					obj.SetSslProviderIndex(0);
					obj.SetSslStartMode(3);
					// 60 matches the DefaultValue declared on the Timeout property, which reads
					// and writes this same setting.
					obj.SetRetryCount(60);
			} catch (CertificateTools.NativeException) {}
			// An explicit key skips LicenseManager altogether; RTKCheck throws from the
			// constructor if the key is rejected.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			}
			// Only used when an HTTP context is found at runtime: validation runs under a
			// temporary runtime license context.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so swapping it is serialized on
				// the LicenseManager type.
				lock (typeof(LicenseManager)) {
					LicenseContext prevCtx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						// Locking the context with a private key stops other code from replacing
						// it until the finally block unlocks it.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(TCPClient), this);
						return;
					} catch (Exception) {
						// A failed validation on this path is swallowed, so the component is still
						// created and lob stays null.
						return;
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						// Restores the caller's license context even when Validate threw.
						LicenseManager.CurrentContext =prevCtx;
					}
				}
			}
			// Default path; Validate throws if no valid license exists, which aborts construction.
			lob = LicenseManager.Validate(typeof(TCPClient), this);
		}
		
		#region Public Properties

		[ParenthesizePropertyName(true)]
		[EditorAttribute("nsoftware.IPWorks.AboutTCPClientTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.componentvendor.example")]
		public string About {
			// A fixed string; the empty setter lets designers serialize the property without
			// changing anything.
			get { return "IPWorks 2026 [Build 9785]"; }
			set {}
		}
		
		[BrowsableAttribute(false), Category("TCPClient"), Description("Runtime license key (derived automatically from the development license)."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue("")]
		public string RuntimeLicense {
			// Returns the stored key if it is non-empty; otherwise it derives one from the
			// development license and caches it in rtk. Any failure yields "".
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int ecode = 0;
					rtk = CertificateTools.LicenseHelper.GetRuntimeKey(11, typeof(TCPClient), ref ecode);
				} catch(Exception) {}
				return (rtk != null ? rtk : "");
			}
			// A null or empty value leaves the key unchanged; "-" first stores "-" and then clears
			// the key to null.
			set {
				if ((value != null && value.Length > 0))
					this.rtk = value;
				if (value == "-")
					this.rtk = null;
			}
		}
		
		/// <summary>
		/// Validates rtk once per instance; if CheckRuntimeKey throws, rtk_pass stays false and the
		/// next public call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				CertificateTools.LicenseHelper.CheckRuntimeKey(11, typeof(TCPClient), rtk);
				rtk_pass = true;
			}
		}
		
		/// <summary>
		/// Releases the license and the session; lob is nulled so a second call skips it, while obj
		/// is disposed again on each call.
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

		#endregion
		
		/// <summary>
		/// The finally block makes sure base disposal runs even if disposing the session throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing); 
			}
		}
		
		/// <summary>
		/// Private key passed to LicenseManager.LockContext and UnlockContext; the unlock must use
		/// the same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Null here, so GetHttpContext depends on GetHttpContextBase unless httpCtx is assigned.
		/// </summary>
		private static object httpCtx = null;


		
		#region TCPClient Events

		public delegate void OnConnectedHandler(object sender, TCPClientConnectedEventArgs e);
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;

		
		/// <summary>
		/// Called by the session when a connection attempt finishes; nothing happens unless a
		/// handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				TCPClientConnectedEventArgs e = new TCPClientConnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
					// If a handler throws, its exception is wrapped with code -1, reported through
					// the Error event, and passed to the session's OnError.
					try {
						// Marshals only when an invoker exists and the caller is not already on
						// it; otherwise the handler runs inline.
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnConnected, e);
						} else {
							OnConnected(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
						ReportEventError(ce);
						obj.OnError(ce);
					}
			}
		}

		public delegate void OnConnectionStatusHandler(object sender, TCPClientConnectionStatusEventArgs e);
		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		
		/// <summary>
		/// Same dispatch pattern as FireConnected, and it also carries a connection-event string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				TCPClientConnectionStatusEventArgs e = new TCPClientConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
					try {
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnConnectionStatus, e);
						} else {
							OnConnectionStatus(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
						ReportEventError(ce);
						obj.OnError(ce);
					}
			}
		}

		public delegate void OnDataInHandler(object sender, TCPClientDataInEventArgs e);
		[Description("This event is fired when data (complete lines) come in.")]
		public event OnDataInHandler OnDataIn;

		
		/// <summary>
		/// Passes the received bytes without copying them, plus a flag that tells the handler
		/// whether the chunk ended at an EOL sequence.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] text, bool EOL) {
			if (OnDataIn != null) {
				TCPClientDataInEventArgs e = new TCPClientDataInEventArgs();
				e.Charset = obj.GetCharset();
				e._TextB = text;
				e.eol = EOL;
					try {
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnDataIn, e);
						} else {
							OnDataIn(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
						ReportEventError(ce);
						obj.OnError(ce);
					}
			}
		}

		public delegate void OnDisconnectedHandler(object sender, TCPClientDisconnectedEventArgs e);
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				TCPClientDisconnectedEventArgs e = new TCPClientDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
					try {
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnDisconnected, e);
						} else {
							OnDisconnected(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
						ReportEventError(ce);
						obj.OnError(ce);
					}
			}
		}

		public delegate void OnErrorHandler(object sender, TCPClientErrorEventArgs e);
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;

		
		/// <summary>
		/// Unlike the other Fire methods, a throwing Error handler is not reported through
		/// ReportEventError, so the same handler is not entered again; the wrapped exception goes
		/// only to the session.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				TCPClientErrorEventArgs e = new TCPClientErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
					try {
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnError, e);
						} else {
							OnError(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
						obj.OnError(ce);
					}
			}
		}

		public delegate void OnReadyToSendHandler(object sender, TCPClientReadyToSendEventArgs e);
		[Description("This event is fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;

		
		/// <summary>
		/// Takes no payload; the arguments carry only the charset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend != null) {
				TCPClientReadyToSendEventArgs e = new TCPClientReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
					try {
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnReadyToSend, e);
						} else {
							OnReadyToSend(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
						ReportEventError(ce);
						obj.OnError(ce);
					}
			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, TCPClientSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		
		/// <summary>
		/// accept is a one-element in/out array and must hold at least one item: accept[0] seeds
		/// the handler's Accept flag, and the handler's final choice is written back to it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				TCPClientSSLServerAuthenticationEventArgs e = new TCPClientSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
					try {
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnSSLServerAuthentication, e);
						} else {
							OnSSLServerAuthentication(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " +ex.Message);
						ReportEventError(ce);
						obj.OnError(ce);
					}
				// Runs after the try block, so the Accept value is written back even if the
				// handler threw.
				accept[0] = e._Accept;
			}
		}

		public delegate void OnSSLStatusHandler(object sender, TCPClientSSLStatusEventArgs e);
		[Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;

		
		/// <summary>
		/// Forwards one progress message per call, using the same inline-or-marshalled dispatch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				TCPClientSSLStatusEventArgs e = new TCPClientSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
					try {
						if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnSSLStatus, e);
						} else {
							OnSSLStatus(this, e);
						}
					} catch (Exception ex) {
						CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
						ReportEventError(ce);
						obj.OnError(ce);
					}
			}
		}
		/// <summary>
		/// Calls the Error handlers directly, without InvokeEvent and without setting Charset; an
		/// exception thrown here is not caught and leaves the calling Fire method.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null) {
				TCPClientErrorEventArgs e = new TCPClientErrorEventArgs();
				e._ErrorCode = ce.GetErrorCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}
		/// <summary>
		/// Both accessors always throw, so on this target the invoker cannot be set through this
		/// property.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
		get {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "TCPClient");
		}
		set {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "TCPClient");
		}
		}

		/// <summary>
		/// Posts the handler to the invoker and blocks the raising thread until it completes, so
		/// the session sees event results in order. Example: a DataIn event raised on a worker
		/// thread waits in 10 ms steps on syncObj until the posted callback sets finished.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs){
			bool finished;
			System.Exception handlerError = null;

			lock (syncObj) {
				finished = false;

				// The callback's parameter named obj hides the session field inside this delegate.
				invoker.Post(delegate(object obj){
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException,
						// so InnerException is taken to recover the handler's own exception.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs});
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						// Set in finally, so the wait loop ends even when the handler throws.
						finished = true;
				 	}
				}, null);

				while (!finished) {
					CertificateTools.ThreadWaiter.Wait(syncObj, 10);
				}
				// Rethrows the handler's exception on the raising thread, where the Fire method's
				// catch handles it.
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion
		
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The sync root is held by the session; the component keeps no copy of its own.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value);}
		}


		#region Public Properties		
		[Category("TCPClient")]
		[Description("This property indicates whether data reception is currently enabled.")]
		[ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool AcceptData {
			// Read-only view of whether incoming data is delivered; PauseData and ProcessData
			// change it.
			get {
				try {
					return obj.GetInputEnabled();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Category("TCPClient")]
		[Description("This property includes the number of bytes actually sent after a call to the SendBytes method.")]
		[ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		public int BytesSent {
			get {
				try {
					return obj.GetBytesAvailable();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Category("TCPClient")]
		[Description("This property indicates whether the component is connected.")]
		[ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool Connected {
			get {
				try {
					return obj.IsConnected();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Category("TCPClient")]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] EolBytes {
			// Returns whatever array the session holds; the setter below clones its input so that
			// later changes to the caller's array do not affect the session.
			get {
				try {
					return obj.GetCommandBuffer();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetCommandBuffer((byte[])(value == null ? null : ((byte[])value.Clone())));
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true)]
		[Category("TCPClient")]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[DefaultValue("")]
		public string EOL {
			// Shares the same buffer as EolBytes, converted through the session's current charset;
			// changing the charset changes how an existing buffer reads back.
			get {
				try {
					return (string)(Asn1Support.EncodingHelper.ToText(obj.GetCommandBuffer(), obj.GetCharset()));
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetCommandBuffer(Asn1Support.EncodingHelper.ToBytes((string)value, obj.GetCharset()));
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}
		/// <summary>
		/// Stores only the length bytes that start at offset, copied out by Slice.
		/// </summary>
		public void SetEOL(byte[] value, int offset, int length) {
			try {
				obj.SetCommandBuffer(CertificateTools.StringUtil.Slice(value, offset, length));
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}

		[Browsable(true)]
		[Category("TCPClient")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			// Each get wraps the session's settings in a new Firewall object, or returns null if
			// the session has none.
			get {
				try {
					CertificateTools.FirewallSettings val = obj.GetFirewallSettings();
					return (val != null ? new Firewall(val) : null);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					// Stores the unwrapped session settings; assigning null passes null through.
					obj.SetFirewallSettings((value == null ? null : value.Unwrap()));
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return (this.Firewall != null);
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[DefaultValue(false)]
		public bool KeepAlive {
			get {
				try {
					return obj.GetTcpKeepAlive();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetTcpKeepAlive((bool)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("When set to True, this property ensures that connections are terminated gracefully.")]
		[DefaultValue(true)]
		public bool Linger {
			get {
				try {
					return obj.GetLinger();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetLinger((bool)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPClient")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetLocalHost((string)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("The TCP port in the local host where the component binds.")]
		[DefaultValue(0)]
		public int LocalPort {
			get {
				try {
					return obj.GetLocalPort();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetLocalPort((int)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Category("TCPClient")]
		[Description("This property indicates whether the component is ready to send data.")]
		[ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool ReadyToSend {
			get {
				try {
					return obj.IsShutdown();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Category("TCPClient")]
		[Description("This property indicates the length of received data records.")]
		[ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		public int RecordLength {
			// Reports the session's current chunk size; ChangeRecordLength sets it.
			get {
				try {
					return obj.GetDataChunkSize();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
		[DefaultValue("")]
		public string RemoteHost {
			get {
				try {
					return obj.GetRemoteHost();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetRemoteHost((string)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the remote host.")]
		[DefaultValue(0)]
		public int RemotePort {
			get {
				try {
					return obj.GetRemotePort();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetRemotePort((int)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPClient")]
		[Description("This property includes a special mode for line-oriented protocols.")]
		[DefaultValue(false)]
		public bool SingleLineMode {
			get {
				try {
					return obj.GetIsSingleLineMode();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetIsSingleLineMode((bool)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EditorAttribute("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("TCPClient")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			// A new Certificate wrapper is created on each read; null means no expected server
			// certificate is set.
			get {
				try {
					CertificateTools.Certificate2 val = obj.GetExpectedServerCertificate();
					return (val != null ? new Certificate(val) : null);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetExpectedServerCertificate((value == null ? null : value.Unwrap()));
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (SSLAcceptServerCert != null);
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EditorAttribute("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("TCPClient")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					CertificateTools.Certificate2 val = obj.GetSslCertificate();
					return (val != null ? new Certificate(val) : null);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetSslCertificate((value == null ? null : value.Unwrap()));
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (SSLCert != null);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPClient")]
		[Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
		[DefaultValue(false)]
		public bool SSLEnabled {
			get {
				try {
					return obj.IsSslEnabled();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetSslEnabled((bool)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValue(TCPClientSSLProviders.sslpAutomatic)]
		public TCPClientSSLProviders SSLProvider {
			get {
				try {
					// The session's integer index is cast to the enum with no range check, so an
					// index outside the enum comes back as an unnamed value.
					return (TCPClientSSLProviders)obj.GetSslProviderIndex();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetSslProviderIndex((int)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TCPClient")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					// Reflects the last completed handshake; ShouldSerializeSSLServerCert below
					// always returns false, so the designer never persists it.
					CertificateTools.Certificate2 val = obj.GetServerCertificate();
					return (val != null ? new Certificate(val) : null);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
		[DefaultValue(TCPClientSSLStartModes.sslNone)]
		public TCPClientSSLStartModes SSLStartMode {
			get {
				try {
					// The setter casts the enum to an int for the session; the default written at
					// construction is set directly as an integer.
					return (TCPClientSSLStartModes)obj.GetSslStartMode();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetSslStartMode((int)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPClient")]
		[Description("This property includes the timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// Timeout maps onto the session's retry-count setting, which starts at 60 in
					// the constructor.
					return obj.GetRetryCount();
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetRetryCount((int)value);
				} catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		#endregion

		/// <summary>
		/// Sets the size the session uses to split incoming data into fixed-length records.
		/// </summary>
		public void ChangeRecordLength(int recordLength) {
			RTKCheck();
			try {
				obj.SetDataChunkSize(recordLength);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
		
		/// <summary>
		/// The keys NodeID, BuildInfo, MajorVersion, LicenseInfo and the SetEditionAndPlat= prefix
		/// are answered here before RTKCheck, so they work without a runtime key check. Every other
		/// string goes to the session. A null argument is not matched by the equality tests and
		/// throws at StartsWith.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") {
					return(CertificateTools.NodeIdProvider.GetNodeId());
				}	
			if (configurationString == "BuildInfo") {
					return("26.0.9785");
				}
			if (configurationString == "MajorVersion") {
					return("26");
				}
			if (configurationString == "LicenseInfo") {
				return CertificateTools.LicenseHelper.GetLicenseInfo(11, typeof(TCPClient), rtk, "");
			}
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// Passes everything after the prefix; for "SetEditionAndPlat=X" the helper
				// receives "X", and the method returns "".
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Matches after trimming and ignoring case, as long as an '=' appears after the first
			// character; for example " usefipscompliantapi=true" enables FIPS, and the same string
			// then still goes to the session below.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				CertificateTools.LicenseHelper.EnableFips(rtk);
			}
			RTKCheck();
			try {
				return obj.Config(configurationString);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// Connects using the RemoteHost and RemotePort already set on the session; ConnectTo
		/// passes an explicit host and port instead.
		/// </summary>
		public void Connect() {
			RTKCheck();
			try {
				obj.Connect();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		public void ConnectTo(string host, int port) {
			RTKCheck();
			try {
				obj.ConnectTo(host, port);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		public void Disconnect() {
			RTKCheck();
			try {
				obj.Disconnect();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// Gives the session one short wait, during which pending events can fire on the calling
		/// thread.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.WaitShort();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// Returns whatever line the session's ReadLine produces.
		/// </summary>
		public string GetLine() {
			RTKCheck();
			try {
				return obj.ReadLine();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// PauseData and ProcessData switch input delivery off and on, which is shown by
		/// AcceptData.
		/// </summary>
		public void PauseData() {
			RTKCheck();
			try {
				obj.PauseInput();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
		
		public void ProcessData() {
			RTKCheck();
			try {
				obj.ResumeInput();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// Delegates to the session's Reset after the license check.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// Send and SendBytes(byte[]) call different session methods, SendBytes and SendBytesRaw.
		/// </summary>
		public void Send(byte[] text) {
			RTKCheck();
			try {
				obj.SendBytes(text);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		public void SendBytes(byte[] data) {
			RTKCheck();
			try {
				obj.SendBytesRaw(data);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
		/// <summary>
		/// Slices the range first, so only lenData bytes starting at offset reach the session.
		/// </summary>
		public void SendBytes(byte[] data, int offset, int lenData) {
			RTKCheck();
			try {
				obj.SendBytesRaw(CertificateTools.StringUtil.Slice(data, offset, lenData));
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}

		public void SendFile(string fileName) {
			RTKCheck();
			try {
				obj.StartSslFromFile(fileName);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// Passes the text through to the session's SendLine unchanged.
		/// </summary>
		public void SendLine(string text) {
			RTKCheck();
			try {
				obj.SendLine(text);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		public void SendText(string text) {
			RTKCheck();
			try {
				obj.SendString(text);
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// The stream is adapted by ByteStream.FromStream before the session stores it.
		/// </summary>
		public void SetReceiveStream(System.IO.Stream receiveStream) {
			RTKCheck();
			try {
				obj.SetLogStream(Asn1Support.ByteStream.FromStream(receiveStream));
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	
		/// <summary>
		/// The adapted stream is handed to the session's SendStream right away, not kept by the
		/// component.
		/// </summary>
		public void SetSendStream(System.IO.Stream sendStream) {
			RTKCheck();
			try {
				obj.SendStream(Asn1Support.ByteStream.FromStream(sendStream));
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}

		/// <summary>
		/// Starts the SSL handshake on the session after the license check.
		/// </summary>
		public void StartSSL() {
			RTKCheck();
			try {
				obj.StartSsl();
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "TCPClient");
			}
		}
	}

}
