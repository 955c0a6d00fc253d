/*
 * Wraps an inner Qfc object as a designer-friendly Component for a time-stamping server, which
 * handles timestamp requests, TLS clients and user authentication. The constructor builds the
 * inner object with a shared lock object and pushes the same defaults the properties advertise,
 * then settles the license key. Nearly every property and method forwards to the inner object and
 * rethrows its zi exceptions as SecureBlackbox exception types. The public methods first make sure
 * the runtime key has been registered once. The Fire* methods copy their parameters into an
 * event-args object, run the attached handler directly or on the InvokeThrough control's thread,
 * report handler exceptions through OnError, and copy any changed answers back into one-element
 * arrays.
 */
using System;
using System.ComponentModel;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	using sbx220w;
	
    /// <summary>
    /// LicenseManager.Validate in the constructor uses the provider named by LicenseProvider here.
    /// DefaultEvent picks the event a designer opens on double-click.
    /// </summary>
    [DefaultEvent("OnTLSShutdown")]
	[LicenseProvider(typeof(TspserverExtraValues))]
    
    public class Tspserver: Component, IDisposable, sbx220w.QfK, sbx220w.za {
		/// <summary>
		/// Inner object that every property getter and setter and every public method goes through;
		/// it is created in the constructor before any default is applied.
		/// </summary>
		private sbx220w.Qfc obj;
		/// <summary>
		/// Lock object handed to the inner object at construction and also locked by the Fire*
		/// methods while they wait for a marshalled handler, so both sides share one monitor.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext; the same object must be
		/// passed to both calls, and being static it is shared by all instances.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		/// <summary>
		/// Runtime key given to the constructor or the RuntimeLicense setter, or fetched lazily by
		/// the RuntimeLicense getter; null until one of these sets it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Static and only read by GetHttpContext; when null, that method falls back to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any exception while looking up the context is swallowed and reported as null, which
		/// sends the constructor to the plain LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		
		/// <summary>
		/// License returned by the plain Validate branch, kept so that MyDispose can release it; it
		/// stays null on the key path and the web-context path.
		/// </summary>
		private System.ComponentModel.License lob;
		
		// Constructors
		public Tspserver() : this((IContainer)null, (string)null) {}
		
		public Tspserver(string rtk) : this((IContainer)null, rtk) {}
		
		public Tspserver(IContainer container) : this(container, (string)null) {}

		/// <summary>
		/// Set once a key has been registered or Qyy.H() allowed it; the public methods check it
		/// and register the key lazily on first use when it is still false.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// The three shorter constructors all funnel here with null for whichever argument they
		/// lack.
		/// </summary>
		public Tspserver(IContainer container, string rtk) {
			// Joining the container means that disposing the container also disposes this
			// component.
			if (container != null) {
				container.Add(this);
			}
			
			sbx220w.c.L();
			
			try {
				syncObj = new object();
				// The inner object receives this component and the shared lock, so it must be
				// created before any of the setter calls below.
				obj = new Qfc(this, syncObj);
				// Each call here uses the same setter as the matching property, so it applies that
				// property's DefaultValue. W(0L) is Accuracy 0, S("/") is Endpoint, QOp.f(80) is
				// Port 80, a(360000) is SessionTimeout 360000 ms, and O("SecureBlackbox") is
				// WebsiteName. Keep both places equal, or the designer will omit or write values
				// wrongly.
				obj.W(0L);
				obj.l(false);
				((sbx220w.xv)obj).W(false);
				((sbx220w.xv)obj).Y(20);
				obj.t("SecureBlackbox");
				((sbx220w.QOp)obj).x(0);
				obj.U("");
				obj.S("/");
				obj.d(false);
				obj.n("");
				((sbx220w.QOp)obj).f(80);
				((sbx220w.QOp)obj).K(0);
				obj.J(0);
				obj.a(360000);
				obj.M("");
				obj.O("SecureBlackbox");
			}catch (zi ) {	}

			// When Qyy.H() is true, no key is stored or registered here and no LicenseManager
			// check runs.
			if (sbx220w.Qyy.H()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				// Any non-null key, including an empty one, is stored, registered through f.L
				// together with this type, and passed to c.A. This path skips LicenseManager, so
				// lob stays null.
				this.rtk = rtk;
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
				sbx220w.c.A(rtk);
			}
			else {
				// Web-context path: it runs only when a context object is found and the
				// LicenseManager is in runtime mode rather than design mode.
				if (Tspserver.GetHttpContext() != null &&
				    System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				    // CurrentContext is process-wide, so locking on the LicenseManager type keeps
				    // two constructors from swapping it at the same time.
				    lock (typeof(LicenseManager)) {
				        LicenseContext savedContext = LicenseManager.CurrentContext;
				        try {
							// A temporary context of type O is installed only for the Validate
							// call below; the saved one is put back in finally.
							LicenseManager.CurrentContext = new sbx220w.O();
							// Locking the context stops other code from replacing CurrentContext
							// while Validate runs.
							LicenseManager.LockContext(licenseManagerLock);
				            // On this path the returned license is discarded and any exception is
				            // swallowed, so a failed check does not stop construction.
				            LicenseManager.Validate(typeof(Tspserver), this);
				        }
				        catch (System.Exception) {}
				        finally {
							// The unlock must come before the restore, because LicenseManager
							// refuses to change CurrentContext while it is locked, so restoring
							// first would throw.
							LicenseManager.UnlockContext(licenseManagerLock);
				            LicenseManager.CurrentContext = savedContext; 
				        }
				    }
				}
				else {
					// LicenseManager.Validate throws a LicenseException when no valid license is
					// found. Unlike the branch above, that exception escapes the constructor.
					lob = System.ComponentModel.LicenseManager.Validate(typeof(Tspserver), this);
				}
			}
		}
		
		/// <summary>
		/// Releases the license first and then the inner object; called from Dispose(bool).
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				// Nulled so that a second Dispose call does not release the same license twice.
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[Category("TSPServer")]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty; otherwise it asks f.S for one,
			// swallowing any failure.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					// tmp is only needed as the by-ref argument to f.S; its value afterwards is
					// not used.
					int tmp = 0;
					rtk = sbx220w.f.S(913, typeof(Tspserver), ref tmp);
				}catch (System.Exception ) {}
				// Only a non-empty fetched key is passed to c.A.
				if (!String.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
				}
				// Callers get "" rather than null when no key is known.
				return rtk == null ? "" : rtk; 
			}
			set {
				// "-" is a reset: it drops the stored key and passes "" to c.A. A null or empty
				// value, by contrast, is ignored and keeps the current key.
				if (value == "-") {
					rtk = null;
					sbx220w.c.A("");
					return;
				}
				if (value != null && value.Length > 0) {
					rtk = value;
					sbx220w.c.A(rtk);
				}
			}
		}

		/// <summary>
		/// The finally block makes sure Component's own Dispose still runs, which removes the
		/// component from its site's container and raises Disposed, even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		// Properties
		[DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutTspserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get {
                // Fixed text; the empty setter discards whatever the property grid assigns, so the
                // editor can show the entry without changing it.
                return "SecureBlackbox 2022 [Build 8874]";
			}
			set {
			}
		}

		// Delegates
		public delegate void OnAcceptHandler(object sender, TspserverAcceptEventArgs e);
		public delegate void OnAuthAttemptHandler(object sender, TspserverAuthAttemptEventArgs e);
		public delegate void OnConnectHandler(object sender, TspserverConnectEventArgs e);
		public delegate void OnDisconnectHandler(object sender, TspserverDisconnectEventArgs e);
		public delegate void OnErrorHandler(object sender, TspserverErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, TspserverExternalSignEventArgs e);
		public delegate void OnNotificationHandler(object sender, TspserverNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, TspserverSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, TspserverTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, TspserverTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, TspserverTLSHandshakeEventArgs e);
		public delegate void OnTLSPSKHandler(object sender, TspserverTLSPSKEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, TspserverTLSShutdownEventArgs e);
		public delegate void OnTimestampRequestHandler(object sender, TspserverTimestampRequestEventArgs e);

		// Events
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        [Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;
        [Description("Fires when a connected client makes an authentication attempt.")]
        public event OnAuthAttemptHandler OnAuthAttempt;
        [Description("Reports an accepted connection.")]
        public event OnConnectHandler OnConnect;
        [Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect;
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        [Description("Reports an incoming timestamp request.")]
        public event OnTimestampRequestHandler OnTimestampRequest;
        [Description("Fires when a client certificate needs to be validated.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;
        [Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;
        [Description("Fires when a newly established client connection initiates a TLS handshake.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;
        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;
        [Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;

		
		
        /// <summary>
        /// When this holds a control and InvokeRequired is true on the firing thread, handlers run
        /// on that control's thread; when it is null, handlers run on the firing thread.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(true)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Windows.Forms.Control InvokeThrough {
            get { return this.invoker; }
            set { this.invoker = value; }
        }
        
        private System.Windows.Forms.Control invoker = null;
        
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Read through the zp view of the inner object and written through obj.a(object).
			get { return ((sbx220w.zp)obj).O(); } 
			set { obj.a(value); }
		} 

		/// <summary>
		/// Hidden from editors. Every Fire* method below follows this pattern: it does nothing
		/// without a handler, fills the args, calls the handler, catches any exception, and then
		/// copies out-values back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				TspserverSupercoreInterceptEventArgs e = new TspserverSupercoreInterceptEventArgs();
				// Each event args object takes its Charset from the inner object before the
				// handler sees it.
				e.Charset = obj.IP();				
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// When InvokeRequired is false, for example when the firing thread is already
					// the control's thread, the direct call is used. Waiting on BeginInvoke from
					// that thread would never complete.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							// Waits for the marshalled handler to finish; the lock on syncObj is
							// held again at this point until the block exits.
							invoker.EndInvoke(handle);
						}
					}
					else {
						// Direct call on the firing thread when no control is set or no
						// marshalling is needed.
						OnSupercoreIntercept(this, e);
					}
				}catch (Exception err1) {
					// The handler's exception is wrapped with code -1 and a prefixed message.
					// OnError then gets its code and description, with ConnectionId left at its
					// default, and is raised directly on this thread, not through InvokeThrough.
					// The wrapped error is then passed to obj.f. An exception thrown by the
					// OnError handler itself leaves this method.
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept != null) {
				TspserverAcceptEventArgs e = new TspserverAcceptEventArgs();
				e.Charset = obj.IP();				
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnAccept, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnAccept(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the Accept event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
				// Copied back after the try/catch, so even when the handler threw, the caller gets
				// whatever e._Accept held at that point.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow) {
			if (OnAuthAttempt != null) {
				TspserverAuthAttemptEventArgs e = new TspserverAuthAttemptEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				e._HTTPMethod = HTTPMethod;
				e._URI = URI;
				e._AuthMethod = authMethod;
				e._Username = username;
				e._Password = password;
				e._Allow = allow[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnAuthAttempt, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnAuthAttempt(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the AuthAttempt event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
				allow[0] = e._Allow;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
			if (OnConnect != null) {
				TspserverConnectEventArgs e = new TspserverConnectEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnConnect, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnConnect(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the Connect event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			if (OnDisconnect != null) {
				TspserverDisconnectEventArgs e = new TspserverDisconnectEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnDisconnect, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnDisconnect(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the Disconnect event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionId, int errorCode, string description) {
			if (OnError != null) {
				TspserverErrorEventArgs e = new TspserverErrorEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnError, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnError(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the Error event handler: " + err1.Message);
					obj.f(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				TspserverExternalSignEventArgs e = new TspserverExternalSignEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnExternalSign(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the ExternalSign event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
				signedData[0] = e._SignedData;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				TspserverNotificationEventArgs e = new TspserverNotificationEventArgs();
				e.Charset = obj.IP();				
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnNotification, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnNotification(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the Notification event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(long connectionId, string hashAlgorithm, byte[] messageImprint, string[] time, bool[] accept) {
			if (OnTimestampRequest != null) {
				TspserverTimestampRequestEventArgs e = new TspserverTimestampRequestEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionId = connectionId;
				e._HashAlgorithm = hashAlgorithm;
				e._MessageImprint = messageImprint;
				e._Time = time[0];
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnTimestampRequest, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnTimestampRequest(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the TimestampRequest event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
				// Both answers are written back, time first and then accept, even when the handler
				// threw.
				time[0] = e._Time;
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept) {
			if (OnTLSCertValidate != null) {
				TspserverTLSCertValidateEventArgs e = new TspserverTLSCertValidateEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnTLSCertValidate, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnTLSCertValidate(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID) {
			if (OnTLSEstablished != null) {
				TspserverTLSEstablishedEventArgs e = new TspserverTLSEstablishedEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnTLSEstablished, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnTLSEstablished(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the TLSEstablished event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
			if (OnTLSHandshake != null) {
				TspserverTLSHandshakeEventArgs e = new TspserverTLSHandshakeEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				e._ServerName = serverName;
				e._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnTLSHandshake, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnTLSHandshake(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the TLSHandshake event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
				abort[0] = e._Abort;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
			if (OnTLSPSK != null) {
				TspserverTLSPSKEventArgs e = new TspserverTLSPSKEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				e._Identity = identity;
				e._PSK = PSK[0];
				e._Ciphersuite = ciphersuite[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnTLSPSK, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnTLSPSK(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the TLSPSK event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
				PSK[0] = e._PSK;
				ciphersuite[0] = e._Ciphersuite;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID) {
			if (OnTLSShutdown != null) {
				TspserverTLSShutdownEventArgs e = new TspserverTLSShutdownEventArgs();
				e.Charset = obj.IP();				
				e._ConnectionID = connectionID;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult handle = invoker.BeginInvoke(OnTLSShutdown, new object[] { this, e });
							while (!handle.IsCompleted) {
								// Releasing a lock on object 'syncObj' in order to avoid deadlocks, in case component is being used on a form and calling Invoke.  
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(handle);
						}
					}
					else {
						OnTLSShutdown(this, e);
					}
				}catch (Exception err1) {
					sbx220w.zi err = new sbx220w.zi(err1, -1, "An unhandled error occurred in the TLSShutdown event handler: " + err1.Message);
					if (OnError != null) {
						TspserverErrorEventArgs err_e = new TspserverErrorEventArgs();
						err_e._ErrorCode = err.p();
						err_e._Description = err.W();
						OnError(this, err_e);
					}
					obj.f(err);
				}
			}
		}
		
		[ReadOnly(true)]
		[Category("TSPServer")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public ExternalCrypto ExternalCrypto {
			// Each read builds a new ExternalCrypto wrapper around what obj.QO returns, and a null
			// inner value gives null.
			get {
				try {
					sbx220w.QOQ retVal = obj.QO();
					return retVal == null ? null : new ExternalCrypto(retVal);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}
		/// <summary>
		/// By ComponentModel convention, returning false here keeps the designer from writing this
		/// property into generated code, despite its Content visibility.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TSPServer")]
		[Description("Populates the pinned client details.")]
		public TLSClientEntry PinnedClient {
			// Each read builds a new TLSClientEntry wrapper around obj.QQ(); null stays null. The
			// property has no setter.
			get {
				try {
					sbx220w.QOv retVal = obj.QQ();
					return retVal == null ? null : new TLSClientEntry(retVal);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() {
			return false;
		}
		
		[Browsable(false)]
		[Description("Contains the certificate chain of the pinned client.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TSPServer")]
		public CertificateList PinnedClientChain {
			// Builds the list with true as the second argument, while the other certificate lists
			// here pass false. Its errors are rethrown as SecureBlackboxException rather than the
			// Tspserver variant.
			get {
				try {
					sbx220w.QnT retVal = obj.Qn();
					return retVal == null ? null : new CertificateList(retVal, true, 0);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Category("TSPServer")]
		[Description("The server's TLS certificates.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList ServerCertificates {
			get {
				try {
					sbx220w.QnT retVal = obj.J();
					return retVal == null ? null : new CertificateList(retVal, false, 0);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			// The setter unwraps the list to its QnT object, and null is passed on as null.
			set {
				try {
					obj.U(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Description("The certificate to be used for signing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("TSPServer")]
		public Certificate SigningCertificate {
			get {
				try {
					sbx220w.Qnc retVal = obj.S();
					return retVal == null ? null : new Certificate(retVal);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			// The setter passes the unwrapped certificate, or null, to the O overload that takes a
			// certificate; WebsiteName uses the string overload of the same name.
			set {
				try {
					obj.O(value == null ? null : value.Unwrap());
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() {
			// The designer writes this property only when a certificate is set; this calls the
			// getter, which can throw.
			return (SigningCertificate != null);
		}
		
		[Category("TSPServer")]
		[Description("The signing certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList SigningChain {
			get {
				try {
					sbx220w.QnT retVal = obj.a();
					return retVal == null ? null : new CertificateList(retVal, false, 0);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// The chain is passed as the list's underlying QnT object, and null is passed
					// through unchanged.
					obj.H(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Description("Manages network connection settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Category("TSPServer")]
		public SocketSettings SocketSettings {
			get {
				try {
					sbx220w.Db retVal = obj.i();
					return retVal == null ? null : new SocketSettings(retVal);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}
		
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("TSPServer")]
		public TLSSettings TLSSettings {
			get {
				try {
					// Read through the QOp view of the inner object, like the other port and
					// listening members.
					sbx220w.zQ retVal = ((sbx220w.QOp)obj).b();
					return retVal == null ? null : new TLSSettings(retVal);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}
		
		[Category("TSPServer")]
		[Description("Provides a list of registered users.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public UserAccountList Users {
			get {
				try {
					sbx220w.QJs retVal = ((sbx220w.xv)obj).S();
					return retVal == null ? null : new UserAccountList(retVal, false, 0);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			// The setter passes the list's underlying QJs object, or null, to obj.b.
			set {
				try {
					obj.b(value == null ? null : (sbx220w.QJs)value.GetUnderlyingObject());
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(0L)]
		[Description("The accuracy of the server time, in microseconds.")]
		[Browsable(true)]
		[Category("TSPServer")]
		public long Accuracy {
			get {
				try {
					return obj.H();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			// The setter uses the same obj.W call the constructor uses for the default of 0.
			set {
				try {
					obj.W(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[DefaultValue(false)]
		[ReadOnly(true)]
		[Description("Indicates whether the server is active and is listening to new connections.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TSPServer")]
		[Browsable(false)]
		public bool Active {
			get {
				try {
					// Read-only; it is read through the QOp view of the inner object.
					return ((sbx220w.QOp)obj).n();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Enables or disables basic authentication.")]
		[Category("TSPServer")]
		public bool AuthBasic {
			get {
				try {
					return obj.R();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					obj.l(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Browsable(true)]
		[Description("Enables or disables digest authentication.")]
		[Category("TSPServer")]
		[DefaultValue(false)]
		public bool AuthDigest {
			get {
				try {
					return obj.b();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			// The cast matters: it selects the xv interface's W, while Accuracy's setter calls the
			// W reached directly on obj; dropping the cast would call a different member.
			set {
				try {
					((sbx220w.xv)obj).W(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[DefaultValue(20)]
		[Description("Specifies digest expiration time for digest authentication.")]
		[Browsable(true)]
		[Category("TSPServer")]
		public int AuthDigestExpire {
			get {
				try {
					return ((sbx220w.xv)obj).d();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			// Also goes through the xv view, matching the Y(20) default set in the constructor.
			set {
				try {
					((sbx220w.xv)obj).Y(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Browsable(true)]
		[Description("Specifies authentication realm for digest and NTLM authentication.")]
		[Category("TSPServer")]
		[DefaultValue("SecureBlackbox")]
		public string AuthRealm {
			get {
				try {
					return obj.K();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					obj.t(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		[Description("Indicates the bound listening port.")]
		[DefaultValue(0)]
		[Category("TSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BoundPort {
			get {
				try {
					// Read-only value taken from the QOp view of the inner object.
					return ((sbx220w.QOp)obj).K();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Category("TSPServer")]
		[DefaultValue(TspserverClientAuths.ccatNoAuth)]
		[Description("Enables or disables certificate-based client authentication.")]
		[Browsable(true)]
		public TspserverClientAuths ClientAuth {
			get {
				try {
					// The int from Qr is cast straight to the enum; C# does not check the cast, so
					// an int with no named member still comes back as a value.
					return (TspserverClientAuths) obj.Qr();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					((sbx220w.QOp)obj).x((int)value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[DefaultValue("")]
		[Description("Specifies the default TSA policy.")]
		[Browsable(true)]
		[Category("TSPServer")]
		public string DefaultPolicy {
			get {
				try {
					return obj.d();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					// Same setter as the constructor's U("") default.
					obj.U(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Category("TSPServer")]
		[DefaultValue("/")]
		[Browsable(true)]
		[Description("Specifies the resource address of the TSA endpoint.")]
		public string Endpoint {
			get {
				try {
					return obj.f();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					// Same setter as the constructor's S("/") default.
					obj.S(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Description("Indicates the endpoint where the error originates from.")]
		[DefaultValue(TspserverErrorOrigins.eoLocal)]
		[Browsable(false)]
		[Category("TSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TspserverErrorOrigins ErrorOrigin {
			get {
				try {
					return (TspserverErrorOrigins) obj.x();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					// The enum is sent as its int value.
					obj.p((int)value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Category("TSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The severity of the error that happened.")]
		[DefaultValue(TspserverErrorSeverities.esWarning)]
		[Browsable(false)]
		public TspserverErrorSeverities ErrorSeverity {
			get {
				try {
					return (TspserverErrorSeverities) obj.Qy();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					obj.E((int)value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Description("Reserved.")]
		[DefaultValue(false)]
		[Category("TSPServer")]
		[Browsable(true)]
		public bool FIPSMode {
			get {
				try {
					// Read through the zp view of the inner object but written through
					// obj.d(bool).
					return ((sbx220w.zp)obj).d();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					obj.d(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Category("TSPServer")]
		[Description("The host to bind the listening port to.")]
		public string Host {
			get {
				try {
					return obj.O();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					// Same setter as the constructor's n("") default.
					obj.n(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Category("TSPServer")]
		[Description("Specifies the port number to listen for connections on.")]
		[DefaultValue(80)]
		[Browsable(true)]
		public int Port {
			get {
				try {
					return obj.U();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					((sbx220w.QOp)obj).f(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Category("TSPServer")]
		[Browsable(true)]
		[DefaultValue(0)]
		[Description("Specifies the lower limit of the listening port range for incoming connections.")]
		public int PortRangeFrom {
			get {
				try {
					return ((sbx220w.QOp)obj).a();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			// The lower bound is written through QOp.K, while the upper bound below is written
			// through obj.J; both start at 0 from the constructor.
			set {
				try {
					((sbx220w.QOp)obj).K(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Browsable(true)]
		[Category("TSPServer")]
		[DefaultValue(0)]
		[Description("Specifies the upper limit of the listening port range for incoming connections.")]
		public int PortRangeTo {
			get {
				try {
					return ((sbx220w.QOp)obj).H();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					obj.J(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Description("Specifies the default session timeout value in milliseconds.")]
		[Category("TSPServer")]
		[DefaultValue(360000)]
		[Browsable(true)]
		public int SessionTimeout {
			get {
				try {
					return obj.p();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					// Value is in milliseconds, so the default of 360000 is 360 s, or 6 minutes.
					obj.a(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[Category("TSPServer")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Specifies the name of TSA.")]
		public string TSAName {
			get {
				try {
					return obj.M();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					// Same M setter as the constructor's M("") default.
					obj.M(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		[DefaultValue("SecureBlackbox")]
		[Browsable(true)]
		[Description("Specifies the web site name to use in the certificate.")]
		[Category("TSPServer")]
		public string WebsiteName {
			get {
				try {
					return ((sbx220w.QOp)obj).f();
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
			set {
				try {
					// Uses the string O overload, unlike the certificate overload in
					// SigningCertificate.
					obj.O(value);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}

		
		/// <summary>
		/// Like every public method below, this first registers the stored key through f.L when the
		/// constructor did not set rtk_pass, so that happens at most once per instance.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			// An exact, case-sensitive "NodeID" is answered by r.A without involving the inner
			// object; any other string is handed to the zp view.
			if (configurationString == "NodeID") {
				return sbx220w.r.A();
			}
			else {
				try {
					return ((sbx220w.zp)obj).S(configurationString);
				}catch (sbx220w.zi e) {
					throw new SecureBlackboxTspserverException(e);
				}
			}
		}
		
		/// <summary>
		/// Passes the action name and parameters to the inner object as strings and returns its
		/// string result.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return obj.kA(actionID, actionParams);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Passes the connection id and forced flag to obj.H.
		/// </summary>
		public void DropClient(long connectionId, bool forced) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				obj.H(connectionId, forced);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Returns the request body bytes for the given connection id, as returned by obj.x.
		/// </summary>
		public byte[] GetRequestBytes(long connectionId) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return obj.x(connectionId);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Looks up one header by name for the given connection.
		/// </summary>
		public string GetRequestHeader(long connectionId, string headerName) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return obj.C(connectionId, headerName);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Returns the request for the given connection as a string, from obj.Y.
		/// </summary>
		public string GetRequestString(long connectionId) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return obj.Y(connectionId);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Returns the user name for the given connection, from obj.S(long).
		/// </summary>
		public string GetRequestUsername(long connectionId) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return obj.S(connectionId);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Returns the inner object's client list as a single string.
		/// </summary>
		public string ListClients() {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return obj.QU();
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Passes the connection id to obj.QQ(long); the parameterless QQ() is the one that backs
		/// PinnedClient.
		/// </summary>
		public void PinClient(long connectionId) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				obj.QQ(connectionId);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Passes the raw request bytes and the timeTokenOnly flag to obj.S(byte[], bool) and
		/// returns its bytes.
		/// </summary>
		public byte[] ProcessGenericRequest(byte[] requestBytes, bool timeTokenOnly) {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return obj.S(requestBytes, timeTokenOnly);
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Starts through obj.Iw(); any zi failure is rethrown as SecureBlackboxTspserverException.
		/// </summary>
		public void Start() {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				obj.Iw();
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
		
		/// <summary>
		/// Stops through obj.Ie(); any zi failure is rethrown in the same way as in Start.
		/// </summary>
		public void Stop() {
			if (!rtk_pass) {
				sbx220w.f.L(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				obj.Ie();
			}catch (sbx220w.zi e) {
				throw new SecureBlackboxTspserverException(e);
			}
		}
	}
}
