namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  The Messagetimestamper component allows to stamp PKCS#7 messages with trusted timestamps.
	///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
	///   Messagetimestamper component embeds a trusted timestamp from an external TSA into a PKCS#7/CMS-based 
	///  message, such as a signature or an envelope.
	/// </summary>
	[DefaultEvent("OnTLSShutdown")]
	[LicenseProvider(typeof(MessagetimestamperExtraValues))]
	public class Messagetimestamper : Component, IDisposable, sbx220w.bw, sbx220w.za {

		/// <summary>
		/// Engine object holding all component state; every property and method below delegates to
		/// it and rewraps its sbx220w.zi errors.
		/// </summary>
		private sbx220w.br obj;
		private Object syncObj;
		/// <summary>
		/// Runtime key given to the constructor or to RuntimeLicense; it may stay null.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set once a license path has run, so the deferred check in Config, DoAction and Timestamp
		/// runs at most once per instance.
		/// </summary>
		private bool rtk_pass = false;
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// License returned by LicenseManager.Validate in the design-time or non-web path; it is
		/// released in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob = null;

		private static Object httpCtx = null;
		private static Object GetHttpContextBase() { return null; }
		/// <summary>
		/// Any exception while resolving the context becomes null, which sends the constructor to
		/// the plain LicenseManager.Validate branch.
		/// </summary>
		private static Object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }

		/// <summary>
		/// All constructors funnel into the two-argument one; a null rtk means the key is looked up
		/// through LicenseManager instead.
		/// </summary>
		public Messagetimestamper() : this(null, null){}

		public Messagetimestamper(string rtk) : this(null, rtk) {}

		public Messagetimestamper(IContainer container) : this(container, null) {}

		public Messagetimestamper(IContainer container, string rtk) {
			// Registration happens before licensing, so an instance whose license check throws has
			// already been added to the container.
			if (container != null) container.Add(this);

			sbx220w.c.L();
			// Engine errors during setup are swallowed so construction still reaches the licensing
			// step; obj stays null only if the engine constructor itself throws, which MyDispose
			// tolerates.
			try {
				// syncObj must exist before the engine, which receives it; the Fire methods also
				// lock on it while marshalling to the UI thread.
				this.syncObj = new Object();
				obj = new sbx220w.br(this, this.syncObj);
				// These initial values match the DefaultValue attributes of DataFileName, DataURI,
				// Detached, FIPSMode, HashAlgorithm, InputFile, OutputFile and TimestampServer.
				// Change both together, or the designer will treat the defaults as edits.
				obj.g("");
				obj.H("");
				obj.l(false);
				obj.d(false);
				obj.Cj("SHA256");
				obj.E("");
				obj.S("");
				obj.p("");
			} catch (sbx220w.zi ex) {
			}

            // Licensing order: the sbx220w.Qyy.H() check first, then an explicit key, then
            // LicenseManager. When the first check passes, nothing else is validated here.
            if (sbx220w.Qyy.H())
            {
                rtk_pass = true;
            }
            else
            { 
                if (rtk != null)
                {
                    this.rtk = rtk;
                    // An explicit key is registered at once, so the deferred check in Config,
                    // DoAction and Timestamp is skipped.
                    sbx220w.f.L(273, typeof(Messagetimestamper), rtk);
                    rtk_pass = true;
                    sbx220w.c.A(rtk);
                }
                else
                { 
                    // Web runtime path: LicenseManager.CurrentContext is replaced with an
                    // sbx220w.O context for this one Validate call only.
                    if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
                    {
                        // Locking on the LicenseManager type serializes this swap of the
                        // process-wide CurrentContext with other instances doing the same.
                        lock (typeof(LicenseManager))
                        {
                            LicenseContext currentContext = LicenseManager.CurrentContext;
                            try
                            {
                                LicenseManager.CurrentContext = new sbx220w.O();
                                LicenseManager.LockContext(licenseManagerLock);
                                // The result and any failure are discarded here. lob stays null
                                // and rtk_pass stays false, so the first Config, DoAction or
                                // Timestamp call runs the key check again.
                                LicenseManager.Validate(typeof(Messagetimestamper), this);
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                // Unlock before restoring the saved context, because
                                // LicenseManager refuses to change CurrentContext while the
                                // context is locked.
                                LicenseManager.UnlockContext(licenseManagerLock);
                                LicenseManager.CurrentContext = currentContext;
                            }
                        }
                    }
                    else
                    {
                        // Design time or non-web: Validate throws LicenseException when no license
                        // is granted, so the constructor fails. The returned License is kept for
                        // disposal.
                        lob = LicenseManager.Validate(typeof(Messagetimestamper), this);
                    }
                }
            }


        }

		private void MyDispose() {
			// lob is cleared after disposal so a second Dispose does not release it twice.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		///  Runtime license key (derived automatically from the development license).
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   This value is normally determined automatically, based on your development environment. On .NET 
		///  Framework (where the licensing mechanism is part of the CLR), it should normally remain empty. 
		///  However, on .NET Core and .NET 5+ the licensing mechanism is not part of the platform and, therefore, 
		///  the value of this property needs to be set prior to using licensed components.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Category("MessageTimestamper")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned without asking the engine again.
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try
				{
					int status = 0;
					// Lookup failures are swallowed; the getter then falls back to an empty string
					// instead of throwing.
					rtk = sbx220w.f.S(273, typeof(Messagetimestamper), ref status);
				} catch (Exception ex) {}
				if (!string.IsNullOrEmpty(rtk))
				{
					sbx220w.c.A(rtk);
				}

				// Never returns null, so callers can compare the result against an empty string.
				return rtk == null ? "" : rtk;
			}
			set	{
				// The literal "-" is a reset that clears the cached key and registers an empty
				// key. Null or empty values are ignored and leave the previous key in place.
				if (value == "-") {
					rtk = null;
					sbx220w.c.A("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					sbx220w.c.A(rtk);
				}
			}
		}

		protected override void Dispose(bool disposing) {
			try {
				// The finally block makes sure Component.Dispose still runs, and Disposed is
				// raised, even when releasing the license or the engine throws.
				MyDispose();
			} finally {
				base.Dispose(disposing);			
			}
		}

		/// <summary>
		///  Information about the component. Click to visit the product web page.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutMessagetimestamperTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		public string About
		{
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			// Empty setter: every assignment, including the designer's, is ignored, and the getter
			// always returns the fixed build string.
			set { }
		}

		/// <summary>
		///  Allows to work with underlying SBB component.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		///  Information about errors during PKCS#7 message encryption.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Fires when exceptions occurred during PKCS#7 message encryption or configuration.
		/// </summary>
		[Description("Information about errors during PKCS#7 message encryption.")]
		public event OnErrorHandler OnError;

		/// <summary>
		///  This event notifies the application about an underlying control flow event.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   This event is fired when the encryption process triggers a notification message from the underlying engine.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>
		///  Fires when the component is ready to request a timestamp from an external TSA.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Fires when the component is ready to request a timestamp from an external TSA.
		/// </summary>
		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
		public event OnTimestampRequestHandler OnTimestampRequest;

		/// <summary>
		///  Fires when a remote TLS party requests a client certificate.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   When connecting to TLS servers that require client authentication, this event is fired to allow 
		///  the client application to specify a certificate that should be used for accessing TLS resources.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;

		/// <summary>
		///  This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   This event is fired during the process of building and validating a server's certificate chain. When 
		///  the server presents its certificate to the client, the client application is supposed to invoke 
		///  BuildCertChain to validate the server's certificate chain and fire this event. If something is wrong 
		///  with the server's certificate, e.g. if it expired or if it is self-signed, the application can modify 
		///  the Accept parameter, thus overriding the component's own decision about the certificate.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		/// <summary>
		///  Fires when a TLS handshake with Host successfully completes.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   The event is fired when a TLS handshake is completed successfully.
		///  
		///  Please note that some servers may become unavailable for a while 
		///  after the handshake with them is aborted. This should be taken 
		///  into account in applications that may be abort TLS handshakes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		/// <summary>
		///  Fires when a new TLS handshake is initiated, before the handshake commences.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   This event is fired when a new TLS handshake is about to commence, before the client hello 
		///  message is sent or received, allowing the application to configure the protocol parameters 
		///  (such as CipherSuites or versions) and/or validate the server's certificate after receiving 
		///  it from the server (from TLSServerChain or TLSServerCert).
		/// 
		///  A client application must be ready to be called for a new handshake once an established TLS 
		///  connection was shut down by the server. In this scenario, a TLSShutdown event is fired. Calling 
		///  any method except DoEvents or Config will cause the 
		///  component to initiate a new TLS handshake and invoke this event.
		/// 
		///  If the Abort flag is set to true, the handshake is aborted and an Supercore error is thrown.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		/// <summary>
		///  Reports the graceful closure of a TLS connection.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   This event is reported when the TLS Host gracefully closes a TLS connection by issuing a 
		///  close_notify alert. 
		/// 
		///  The alert type can be determined from the AlertLevel and AlertCode parameters. When a close_notify 
		///  alert is received, the AlertLevel is set to 1 (al_warning), and AlertCode to 0 (ac_close_notify). 
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		/// <summary>
		///  If set to a valid Control, all event calls are synchronized through it.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough
		{
			// When a Control is set, the Fire methods run handlers on its thread whenever
			// InvokeRequired is true. A control without a handle makes BeginInvoke throw, and that
			// lands in the Fire method's catch as a handler error.
			get { return this.invoker; }
			set { this.invoker = value; }
		}
 		private System.Windows.Forms.Control invoker = null;

		/// <summary>
		///  Gets or sets an object that can be used to synchronize access to this component.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot
		{
			get { return (obj.O()); }
			set	{ obj.a(value); }
		}

		/// @cond NODOC
		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj)	{
			// Every Fire method has the same shape. It builds the args, runs the handler on the
			// invoker's thread or the current one, and reports any handler exception with error
			// code -1.
			if (OnSupercoreIntercept != null) {
				MessagetimestamperSupercoreInterceptEventArgs e = new MessagetimestamperSupercoreInterceptEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// Cross-thread case: the worker holds syncObj and does not go on until the UI
					// thread has finished the handler, so the args are complete before they are
					// read back.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							// EndInvoke rethrows an exception raised by the handler, and the catch
							// below then reports it.
							invoker.EndInvoke(r);
						}
					} else {
						OnSupercoreIntercept(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + eo.Message);
					// OnError is called directly on this thread, not through the invoker. An
					// exception from that handler propagates and skips the obj.f call.
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					// The wrapped exception goes to the engine after OnError, whether or not an
					// OnError handler exists.
					obj.f(exc);
				}
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)	{
			// Nothing is raised when OnError has no subscribers. A failure in an OnError handler
			// goes straight to obj.f and OnError is not raised again, which avoids recursion.
			if (OnError != null) {
				MessagetimestamperErrorEventArgs e = new MessagetimestamperErrorEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnError, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnError(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the Error event handler: " + eo.Message);
					obj.f(exc);
				}
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)	{
			// Same dispatch as FireSupercoreIntercept; a failing handler is reported through
			// OnError, then through obj.f.
			if (OnNotification != null) {
				MessagetimestamperNotificationEventArgs e = new MessagetimestamperNotificationEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnNotification, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnNotification(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the Notification event handler: " + eo.Message);
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					obj.f(exc);
				}
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault)	{
			// timestampResponse and suppressDefault are one-element in/out arrays: element 0 seeds
			// the args and later receives the handler's values. Both must be non-null with at
			// least one element, or indexing throws before any handler runs. With no subscriber
			// the arrays are left unchanged.
			if (OnTimestampRequest != null) {
				MessagetimestamperTimestampRequestEventArgs e = new MessagetimestamperTimestampRequestEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._TSA = TSA;
				e._TimestampRequest = timestampRequest;
				e._TimestampResponse = timestampResponse[0];
				e._SuppressDefault = suppressDefault[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnTimestampRequest, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnTimestampRequest(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the TimestampRequest event handler: " + eo.Message);
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					obj.f(exc);
				}
				// Copied back even when the handler threw, so values it set before failing still
				// reach the caller.
				timestampResponse[0] = e._TimestampResponse;
				suppressDefault[0] = e._SuppressDefault;
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames)	{
			if (OnTLSCertNeeded != null) {
				MessagetimestamperTLSCertNeededEventArgs e = new MessagetimestamperTLSCertNeededEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._Host = host;
				e._CANames = CANames;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnTLSCertNeeded, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnTLSCertNeeded(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + eo.Message);
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					obj.f(exc);
				}
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)	{
			// accept[0] carries the engine's decision in and the handler's verdict out; it is left
			// as is when no handler is attached.
			if (OnTLSCertValidate != null) {
				MessagetimestamperTLSCertValidateEventArgs e = new MessagetimestamperTLSCertValidateEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnTLSCertValidate, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnTLSCertValidate(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + eo.Message);
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					obj.f(exc);
				}
				// Written back after the catch, so a handler that set Accept and then threw still
				// has its value applied.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)	{
			// connectionId is stored by reference, and the args' getter hands out copies. abort[0]
			// is an in/out flag handled like accept in FireTLSCertValidate.
			if (OnTLSEstablished != null) {
				MessagetimestamperTLSEstablishedEventArgs e = new MessagetimestamperTLSEstablishedEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnTLSEstablished, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnTLSEstablished(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the TLSEstablished event handler: " + eo.Message);
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					obj.f(exc);
				}
				// Written back even if the handler threw.
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort)	{
			// abort[0] seeds Abort and receives the handler's final value; it is unchanged when no
			// handler is attached.
			if (OnTLSHandshake != null) {
				MessagetimestamperTLSHandshakeEventArgs e = new MessagetimestamperTLSHandshakeEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._Host = host;
				e._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnTLSHandshake, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnTLSHandshake(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the TLSHandshake event handler: " + eo.Message);
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					obj.f(exc);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)	{
			// Only the host is reported; nothing is read back from the handler.
			if (OnTLSShutdown != null) {
				MessagetimestamperTLSShutdownEventArgs e = new MessagetimestamperTLSShutdownEventArgs();
				e.Charset = ((sbx220w.zp)(obj)).IP();
				e._Host = host;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnTLSShutdown, new object[] { this, e } );
							while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(r);
						}
					} else {
						OnTLSShutdown(this, e);
					}
				} catch (Exception eo) {
					// unhandled exception in user code, report it
					sbx220w.zi exc = new sbx220w.zi(eo, -1, "An unhandled error occurred in the TLSShutdown event handler: " + eo.Message);
					if (OnError != null)
					{
						MessagetimestamperErrorEventArgs ex = new MessagetimestamperErrorEventArgs();
						ex._ErrorCode = exc.p();
						ex._Description = exc.W();
						OnError(this, ex);
					}
					obj.f(exc);
				}
			}
		}
		/// @endcond

		/// <summary>
		///  The proxy server settings.
		/// </summary>
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("MessageTimestamper")]
		[ReadOnly(true)]
		public ProxySettings Proxy
		{
			// Each read wraps the engine's settings object in a new ProxySettings, or returns null
			// when the engine has none. ShouldSerializeProxy returning false keeps the designer
			// from emitting it despite Content visibility.
			get
			{
				try {
					sbx220w.Dv o = obj.Ic();
					return o == null ? null : new ProxySettings(o);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// @cond NODOC
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }
		/// @endcond

		/// <summary>
		///  Manages network connection settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("MessageTimestamper")]
		[Description("Manages network connection settings.")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
			// A new wrapper is created on each read, and the designer never serializes it.
			get
			{
				try {
					sbx220w.Db o = obj.Iq();
					return o == null ? null : new SocketSettings(o);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// @cond NODOC
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }
		/// @endcond

		/// <summary>
		///  The TLS client certificate chain.
		/// </summary>
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("MessageTimestamper")]
		[Browsable(false)]
		public CertificateList TLSClientChain
		{
			get
			{
				// Chain errors come out as the general SecureBlackboxException, not the
				// component-specific type used by most other members.
				try {
					sbx220w.QnT o = obj.DF();
					return o == null ? null : new CertificateList(o, false, 0);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try {
					// Null is passed through to the engine; otherwise the list's underlying engine
					// object is passed.
					obj.CE(value == null ? null : ((sbx220w.QnT)value.GetUnderlyingObject()));
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		///  The TLS server's certificate chain.
		/// </summary>
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("MessageTimestamper")]
		[Browsable(false)]
		public CertificateList TLSServerChain
		{
			get
			{
				try {
					sbx220w.QnT o = obj.Dk();
					return o == null ? null : new CertificateList(o, true, 0);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		///  Manages TLS layer settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("MessageTimestamper")]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings
		{
			get
			{
				try {
					sbx220w.zQ o = obj.Iz();
					// A new wrapper is created on each read, and the designer never serializes it.
					return o == null ? null : new TLSSettings(o);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// @cond NODOC
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }
		/// @endcond

		/// <summary>
		///  A file name to be saved together with the timestamped data.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to specify a file name to be saved with the timestamped data.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("MessageTimestamper")]
		[Description("A file name to be saved together with the timestamped data.")]
		public string DataFileName
		{
			get {
				try {
					return obj.Io();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.g(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  The URI to be included with the timestamped data.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to specify an URI to be included with the timestamped data.
		/// </summary>
		[Category("MessageTimestamper")]
		[Description("The URI to be included with the timestamped data.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataURI
		{
			get {
				try {
					return obj.Im();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.H(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}
		/// <summary>
		///  Specifies whether a detached timestamp should be produced.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   This setting determines whether a detached timestamp should be produced. Set this setting to true 
		///  when applying a timestamp to a detached signature (e.g. to include one timestamp in multiple 
		///  signatures in a batch). Normally DER (when creating a TimestampToken) or OCTET STRING (when creating 
		///  a encapsulated timestamp in a detached signature) is produced.
		/// </summary>
		[Description("Specifies whether a detached timestamp should be produced.")]
		[Category("MessageTimestamper")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool Detached
		{
			get {
				try {
					return obj.IA();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.l(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  Reserved.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Currently reserved, will be documented later.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("MessageTimestamper")]
		[Description("Reserved.")]
		public bool FIPSMode
		{
			get { try { return obj.d(); } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestamperException(ex); } }
			set	{ try { obj.d(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxMessagetimestamperException(ex); } }
		}

		/// <summary>
		///  Specifies the hash algorithm to be used.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this setting to specify which hash algorithm should be used for timestamping. Normally choice of 
		///  the hash algorithm is not important, however for some applications (e.g. signing) it is essential to 
		///  select the hash algorithm used in the original message.
		/// </summary>
		[Browsable(true)]
		[Description("Specifies the hash algorithm to be used.")]
		[DefaultValue("SHA256")]
		[Category("MessageTimestamper")]
		public string HashAlgorithm
		{
			get {
				try {
					return obj.Ir();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.Cj(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  Use this property to pass the input to component in the byte array form.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to pass the input to component in the byte array form.
		/// </summary>
		[Browsable(false)]
		[Category("MessageTimestamper")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes
		{
			get {
				try {
					// The getter returns whatever array the engine holds; it is not cloned here.
					return obj.Ie();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					// The caller's array is cloned, so changing it after assignment does not alter
					// the input. Null passes through.
					obj.O(((byte[])(value == null ? null : (byte[])value.Clone())));
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  A path to the source file.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to specify the path to the source file which component needs to timestamp.
		/// </summary>
		[Description("A path to the source file.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("MessageTimestamper")]
		public string InputFile
		{
			get {
				try {
					return obj.IT();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.E(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  Specifies whether the input source contains the hash of the data or the actual data.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Set InputIsHash to true if you wish to timestamp a hash of a given document, rather than the entire
		///  document. This parameter is false (no hashing) by default.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("MessageTimestamper")]
		[Browsable(false)]
		[Description("Specifies whether the input source contains the hash of the data or the actual data.")]
		[DefaultValue(false)]
		public bool InputIsHash
		{
			get {
				try {
					return obj.Ij();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.CC(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  A stream containing the data to be timestamped.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to specify the stream containing the data to be timestamped.
		/// </summary>
		[Description("A stream containing the data to be timestamped.")]
		[Browsable(false)]
		[DefaultValue(null)]
		[Category("MessageTimestamper")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream InputStream
		{
			get {
				try {
					return obj.Is();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.d(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  Use this property to read the output the component object has produced.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to read the output the component object has produced.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("MessageTimestamper")]
		[Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes
		{
			get {
				try {
					return obj.IP();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  A path to the output file.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to specify the path to the file where the timestamped data should be saved.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Description("A path to the output file.")]
		[Category("MessageTimestamper")]
		public string OutputFile
		{
			get {
				try {
					return obj.Ih();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.S(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  A stream where the timestamped data should be written.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to specify the stream where the timestamped data should be written.
		/// </summary>
		[Browsable(false)]
		[Category("MessageTimestamper")]
		[Description("A stream where the timestamped data should be written.")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream OutputStream
		{
			get {
				try {
					return obj.Iw();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.R(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  Configures the desired timestamp format.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this setting to specify the timestamp format component should expect from the TSA. Normally TSA 
		///  replies with a binary OCTET string. Some providers 
		///  may use other encodings, though, in which case the format of the response must be specified ahead of 
		///  times.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Configures the desired timestamp format.")]
		[DefaultValue(MessagetimestamperTimestampFormats.mtfUnknown)]
		[Browsable(false)]
		[Category("MessageTimestamper")]
		public MessagetimestamperTimestampFormats TimestampFormat
		{
			get {
				try {
					// The engine's integer is cast without a range check, so an undefined value
					// comes back as an unnamed enum value rather than an error.
					return (MessagetimestamperTimestampFormats)obj.Iy();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					// Sent as the enum's underlying integer; any validation is left to the engine.
					obj.f((int) value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  The address of the timestamping server.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   Use this property to specify the address of the timestamping server. Most timestamping servers will respond to 
		///  requests sent by HTTP, so the TimestampServer is usually set to an 'http://' or 'https://' value.
		/// </summary>
		[Description("The address of the timestamping server.")]
		[DefaultValue("")]
		[Category("MessageTimestamper")]
		[Browsable(true)]
		public string TimestampServer
		{
			get {
				try {
					return obj.IG();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
			set	{
				try {
					obj.p(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxMessagetimestamperException(ex);
				}
			}
		}

		/// <summary>
		///  Configures the behavior of the component.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   SBTimestamper component embeds a timestamp issued by a trusted timestamp authority (TSA) into a 
		///  PKCS#7 or CMS object, such as a signature. Since PKCS#7 and CMS are standardised using ASN.1 notation, 
		///  these objects can always be embedded into another. That is, a timestamp is itself a PKCS#7/CMS structure, 
		///  and can be embedded into multiple objects. Also, a same timestamp may be applicable to an unlimited 
		///  number of messages.
		/// 
		///  SBTimestamper component works with HTTP TSAs. The component will automatically decode the timestamp, 
		///  validate it, and present to the user for further use.
		/// 
		///  SBTimestamper can timestamp a file, a byte array, a stream or an already existing PKCS#7 message, 
		///  like a digital signature or an encrypted document. As with timestamp requests, the hash algorithm to 
		///  be used is specified in the HashAlgorithm attribute. Normally, for inline timestamps the component 
		///  will not accept the timestamp until the hash algorithms for the messages and the timestamp match. 
		///  SBTimestamper supports multiple countersignature format, countersignature format and many more. See 
		///  the TimestampFormat attribute for more details.
		/// 
		///  SBTimestamper supports insertion of either full timestamps or just timestamp token in the object 
		///  being timestamped. The latter is identified by the DataFileName and DataURI attributes. SBTimestamper may
		///  insert timestamp token in the inner message being timestamped (if the InputIsHash is set to False, 
		///  meaning that the message is the one being timestamped and not just the hash of that message).
		/// </summary>
		public string Config(string configurationString)	{

			// License check deferred from construction. It runs at most once per instance, on the
			// first call to Config, DoAction or Timestamp, using whatever rtk holds, possibly
			// null.
			if (!this.rtk_pass) {
				sbx220w.f.L(273, typeof(Messagetimestamper), this.rtk);
				this.rtk_pass = true;
			}

			// Exact, case-sensitive match; "NodeID" is answered without consulting the engine.
			if (configurationString == "NodeID")
				return nsoftware.SBlackbox.r.A();

			try {
				// All other configuration strings go to the engine, and its errors are rewrapped.
				return ((sbx220w.zp)obj).S(configurationString);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxMessagetimestamperException(ex);
			}
		}

		/// <summary>
		///  Calls a specified SBMessagetimestamper method.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   This generic method can be used to call any of the SBMessagetimestamper methods that takes the same static signature. It does not include the methods that use streams or .NET-specific data types.
		///   
		///   Refer to the SPECIAL KEYWORDS, RECORD KEYWORDS, ERROR CODES, and COMMON DATA items for additional information for this method.
		/// </summary>
		public string DoAction(string actionID, string actionParams)	{

			// Same one-time license check as in Config.
			if (!this.rtk_pass) {
				sbx220w.f.L(273, typeof(Messagetimestamper), this.rtk);
				this.rtk_pass = true;
			}

			try {
				// actionID and actionParams are passed to the engine unchanged.
				return obj.kA(actionID, actionParams);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxMessagetimestamperException(ex);
			}
		}

		/// <summary>
		///  Adds the trusted timestamp to the specified message.
		///  <!-- SecureBlackbox 2022  Messagetimestamper Component -->
		///   SBTimestamper component embeds a timestamp issued by a trusted timestamp authority (TSA) into a 
		///  PKCS#7 or CMS object, such as a signature. Since PKCS#7 and CMS are standardised using ASN.1 notation, 
		///  these objects can always be embedded into another. That is, a timestamp is itself a PKCS#7/CMS structure, 
		///  and can be embedded into multiple objects. Also, a same timestamp may be applicable to an unlimited 
		///  number of messages.
		/// 
		///  SBTimestamper component works with HTTP TSAs. The component will automatically decode the timestamp, 
		///  validate it, and present to the user for further use.
		/// 
		///  SBTimestamper can timestamp a file, a byte array, a stream or an already existing PKCS#7 message, 
		///  like a digital signature or an encrypted document. As with timestamp requests, the hash algorithm to 
		///  be used is specified in the HashAlgorithm attribute. Normally, for inline timestamps the component 
		///  will not accept the timestamp until the hash algorithms for the messages and the timestamp match. 
		///  SBTimestamper supports multiple countersignature format, countersignature format and many more. See 
		///  the TimestampFormat attribute for more details.
		/// 
		///  SBTimestamper supports insertion of either full timestamps or just timestamp token in the object 
		///  being timestamped. The latter is identified by the DataFileName and DataURI attributes. SBTimestamper may
		///  insert timestamp token in the inner message being timestamped (if the InputIsHash is set to False, 
		///  meaning that the message is the one being timestamped and not just the hash of that message).
		/// </summary>
		public void Timestamp() {

			// Same one-time license check as in Config.
			if (!this.rtk_pass) {
				sbx220w.f.L(273, typeof(Messagetimestamper), this.rtk);
				this.rtk_pass = true;
			}

			try {
				// Takes no arguments; input, output and TSA come from the properties set
				// beforehand.
				obj.DL();
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxMessagetimestamperException(ex);
			}
		}

		/// <summary>
		/// Handler signatures for the events above; all follow the standard sender and args
		/// pattern.
		/// </summary>
		public delegate void OnErrorHandler(object sender, MessagetimestamperErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, MessagetimestamperNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, MessagetimestamperSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, MessagetimestamperTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, MessagetimestamperTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, MessagetimestamperTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, MessagetimestamperTLSHandshakeEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, MessagetimestamperTLSShutdownEventArgs e);
		public delegate void OnTimestampRequestHandler(object sender, MessagetimestamperTimestampRequestEventArgs e);
	}
}
