/*
 * Wraps an inner object `obj` as a designer-friendly component for an OAuth client. Nearly every
 * property and method forwards to `obj` and turns a `zi` failure into a public exception type. The
 * constructor registers with an optional container, writes default settings into `obj`, and then
 * picks one of four licensing paths. The Fire methods raise the public events, optionally on the
 * `InvokeThrough` control's thread. They use one-element arrays to carry values a handler may
 * change back to the caller. Authorize, Config and DoAction each run the runtime-key step once per
 * instance before delegating.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// LicenseManager.Validate looks up this attribute on the type to find its license provider, so
	/// it decides what the last constructor branch checks against.
	/// </summary>
	[System.ComponentModel.LicenseProviderAttribute(typeof(OauthclientExtraValues))]
	[DefaultEvent("OnWait")]
	public class Oauthclient: System.ComponentModel.Component, System.IDisposable, sbx220w.QrT, sbx220w.za {
		/// <summary>
		/// Key object handed to both LockContext and UnlockContext. LicenseManager only unlocks
		/// with the same key that locked it, so the field is static and readonly to keep one key
		/// for every instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;
		private static object GetHttpContextBase() { return null; }
		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
		/// exception becomes null, so the constructor's branch test cannot throw from here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Inner object that holds all settings and state; every property, event argument charset
		/// and public method goes through it.
		/// </summary>
		private QrJ obj;
		/// <summary>
		/// Lock shared with `obj`; the Fire methods hold it while waiting for a marshalled handler
		/// to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// True once the runtime-key step has run or been skipped. The first two constructor
		/// branches set it; otherwise the first call to Authorize, Config or DoAction runs the step
		/// and sets it.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Runtime key; null until given to the constructor, set through RuntimeLicense, or loaded
		/// by the RuntimeLicense getter.
		/// </summary>
		private string rtk;

		/// <summary>
		/// License returned by LicenseManager.Validate in the last constructor branch, kept so
		/// MyDispose can release it.
		/// </summary>
		private System.ComponentModel.License lob;               // Licensing object
		/// <summary>
		/// Creates an instance of Oauthclient.
		/// </summary>
		public Oauthclient() : this(null, null) {
		}

		/// <summary>
		/// Creates an instance of Oauthclient with a runtime license key.
		/// </summary>
		public Oauthclient(string rtk) : this(null, rtk) {
		}

		/// <summary>
		/// Creates an instance of Oauthclient with the given parent Container.
		/// </summary>
		public Oauthclient(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// Creates an instance of Oauthclient with the given parent Container and a runtime license key.
		/// </summary>
		public Oauthclient(IContainer container, string rtk)  {
            // Registering first puts this component in the container's lifetime, so disposing the
            // container disposes this component too.
            if (container != null) container.Add(this);

			c.L();
            try {
				// syncObj must exist before `obj` is built, because the inner object receives it.
				syncObj = new object(); 
				obj = new QrJ(this, syncObj);
				// These setters are the same ones the properties use, so they write the defaults:
				// AuthURL "", AutoRefresh true, ClientID, ClientSecret, ExpiresAt and
				// FailureResponse "", FIPSMode false, GrantType 0, KeepAlivePolicy 0, then
				// Password through Username "", with Timeout 120000. Keep them matching the
				// DefaultValue attributes, because the designer skips writing a property whose
				// value equals its DefaultValue.
				obj.S("");
				obj.g(true);
				obj.H("");
				obj.l("");
				obj.p("");
				obj.E("");
				obj.d(false);
				obj.O(0);
				obj.f(0);
				obj.VI("");
				obj.VJ("");
				obj.VY("");
				obj.VK("");
				obj.Vu("");
				obj.Vq("");
				// 120000 milliseconds is 120 seconds, the same as the Timeout property's
				// DefaultValue.
				obj.VS(120000);
				obj.Vm("");
				obj.Vg("");
			} catch (zi e) {
			}

            // When Qyy.H() is true, no key handling runs here. A key passed in is stored, given to
            // f.L and c.A, and marks the step done. With an HTTP context at runtime, Validate runs
            // under a temporary context, errors are ignored and no license is kept. Otherwise
            // Validate runs normally, its license goes into lob, and an invalid license throws
            // LicenseException out of the constructor.
            if (Qyy.H()) {
                rtk_pass = true;
            } else 			if (rtk != null) {
				this.rtk = rtk;
				f.L(607, typeof(Oauthclient), (String) rtk);
				rtk_pass = true;
				c.A(rtk);
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // CurrentContext is process-wide. Locking on the LicenseManager type serializes
                // this swap with other code that locks the same object.
                lock (typeof(LicenseManager)) {
                    // Saved so the finally block can put the caller's context back whether or not
                    // Validate throws.
                    LicenseContext oldContext = LicenseManager.CurrentContext;
                    try {
                        LicenseManager.CurrentContext = new sbx220w.O();
                        // Locking after the swap stops other code from replacing CurrentContext
                        // while Validate runs under the temporary context.
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(Oauthclient), this);
                    } catch (Exception) {
                    } finally {
                        // Unlock must come before the restore, because LicenseManager rejects a
                        // CurrentContext assignment while the context is locked.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = oldContext;
                    }
                }
            } else {
				// The returned license is kept so Dispose can release it; a failed check throws
				// here and no instance is produced.
				lob = LicenseManager.Validate(typeof(Oauthclient),this);
			}
		}

		/// <summary>
		/// lob is set to null after disposal, so a repeated Dispose does not release the license
		/// twice.
		/// </summary>
		private void MyDispose() { 
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
	
		/// <summary>
		/// Sets the runtime license key. Design-time key set from within the design environment.
		/// </summary>
		[Category("OAuthClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A cached non-empty key is returned unchanged. Otherwise the key is loaded through
			// f.S and any error is swallowed. A non-empty result goes to c.A, and the getter
			// returns "" in place of null, so callers never see null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
                    int i = 0;
					rtk = f.S(607, typeof(Oauthclient), ref i);
                } catch (Exception e) {
                }
                if (!String.IsNullOrEmpty(rtk)) {
                    c.A(rtk);
                }
				return rtk == null ? "" : rtk;
			}
			// "-" clears the stored key and passes "" to c.A. A null or empty value is ignored and
			// leaves the earlier key in place. Any other string replaces the key and goes to c.A.
			set {
				if (value == "-") {
					rtk = null;
					c.A("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					c.A(rtk);
				}
			}
		}

		/// <summary>
		/// MyDispose runs inside try, so base.Dispose still runs when releasing the license or the
		/// inner object throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Shows the About dialog.
		/// </summary>
		[ParenthesizePropertyName(true),
		Editor(typeof(AboutOauthclientTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
		DefaultValue("SecureBlackbox 2022 - www.componentvendor.example"),
		Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Constant text; the empty setter discards assignments, so the property always reads
			// the same string.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		}

		/// <summary>
		/// Allows to work with the underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Each event has its own handler delegate taking the sender and a dedicated args object,
		/// and the matching Fire method below raises it.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler (object sender, OauthclientSupercoreInterceptEventArgs e);

		/// <summary>
		/// Fired when information is available about errors during authorization operations.
		/// </summary>
		[Description("Provides information about errors during authorization operations.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler (object sender, OauthclientErrorEventArgs e);

		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler (object sender, OauthclientExternalSignEventArgs e);

		/// <summary>
		/// Fired when the launch browser page callback is called
		/// </summary>
		[Description("Fires to show the login page to the end-user.")]
		public event OnLaunchBrowserHandler OnLaunchBrowser;
		public delegate void OnLaunchBrowserHandler (object sender, OauthclientLaunchBrowserEventArgs e);

		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		public delegate void OnTLSCertNeededHandler (object sender, OauthclientTLSCertNeededEventArgs e);

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		public delegate void OnTLSCertValidateHandler (object sender, OauthclientTLSCertValidateEventArgs e);

		/// <summary>
		/// This event is fired when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		public delegate void OnTLSEstablishedHandler (object sender, OauthclientTLSEstablishedEventArgs e);

		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		public delegate void OnTLSHandshakeHandler (object sender, OauthclientTLSHandshakeEventArgs e);

		/// <summary>
		/// This event is fired when a server requests PSK key negotiation.
		/// </summary>
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;
		public delegate void OnTLSPSKHandler (object sender, OauthclientTLSPSKEventArgs e);

		/// <summary>
		/// This event is fired when a remote party terminates a TLS session.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		public delegate void OnTLSShutdownHandler (object sender, OauthclientTLSShutdownEventArgs e);

		[Description("Fired periodically to show how much waiting time is left.")]
		public event OnWaitHandler OnWait;
		public delegate void OnWaitHandler (object sender, OauthclientWaitEventArgs e);



		/// <summary>
		/// When set and InvokeRequired is true, the Fire methods run handlers on this control's
		/// thread; when null, handlers run on the calling thread.
		/// </summary>
		private Control invoker;
		/// <summary>
		/// The Control through which events will be invoked, does not need to be set.
		/// </summary>
		/// <remarks> If set, all events will be invoked through the given Control.</remarks>
		[Browsable(true), DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Methods that can cause callbacks to be called will be synced to this object.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Forwarded through the zp interface of `obj`, so the value lives in the inner object
			// and not in this wrapper.
			get { return ((sbx220w.zp)obj).O(); }
			set { ((sbx220w.zp)obj).a(value); }
		}


		/// <summary>
		/// Fire the SupercoreIntercept event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnSupercoreIntercept event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// Nothing is built or run when no handler is subscribed. Charset comes from obj.IP(),
			// the same call every Fire method uses.
			if (OnSupercoreIntercept != null) {
				OauthclientSupercoreInterceptEventArgs e = new OauthclientSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;

try {
				// Marshalled handlers are started with BeginInvoke. The loop repeats until the
				// call completes, holding syncObj throughout. EndInvoke then surfaces any
				// exception the handler threw, so it reaches the catch below as on the direct
				// path.
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new Object[] { this, e });
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				} else {
					OnSupercoreIntercept(this, e);
				}
} catch(Exception exc) {
// The handler's exception is wrapped with code -1 and a message naming the event. OnError is
// invoked directly here, not through FireError, so it is neither marshalled nor given a Charset.
zi exi = new zi(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
if (OnError != null) {
OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
erE._ErrorCode = exi.p();
erE._Description = exi.W();
OnError(this,erE);
}
// The wrapped error is also handed to the inner object, whether or not an OnError handler exists.
obj.f(exi);

}
			}
		}


		/// <summary>
		/// Fire the Error event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnError event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) {
			// Same pattern as the other Fire methods, except a failing OnError handler is only
			// handed to obj.f and never re-raised through OnError, so an error handler cannot
			// trigger itself.
			if (OnError != null) {
				OauthclientErrorEventArgs e = new OauthclientErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnError(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the Error event handler: " + e2.Message);
					obj.f(ex);

				}
			}
		}

		/// <summary>
		/// Fire the ExternalSign event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnExternalSign event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			// signedData is an in/out slot: element 0 seeds the args, and the handler's value is
			// copied back after it runs. The array must be non-null with at least one element.
			// With no handler, the array is left untouched.
			if (OnExternalSign != null) {
				OauthclientExternalSignEventArgs e = new OauthclientExternalSignEventArgs();
				e.Charset = obj.IP();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnExternalSign(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the ExternalSign event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this, erE);
					}
					obj.f(ex);
				}
				// Runs after the catch, so a value the handler set before throwing is still
				// returned. For example, {""} becomes {"abc"} if the handler set SignedData to
				// "abc".
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// Fire the LaunchBrowser event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnLaunchBrowser event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLaunchBrowser(string URL, bool[] handled) {
			// handled[0] goes in and comes back the same way as signedData in FireExternalSign.
			// With no handler, the caller's initial flag stands.
			if (OnLaunchBrowser != null) {
				OauthclientLaunchBrowserEventArgs e = new OauthclientLaunchBrowserEventArgs();
				e.Charset = obj.IP();
				e._URL = URL;
				e._Handled = handled[0];

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnLaunchBrowser, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnLaunchBrowser(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this, erE);
					}
					obj.f(ex);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Fire the TLSCertNeeded event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnTLSCertNeeded event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(String host, String CANames) {
			// Only inputs are passed here, so nothing is copied back after the handler.
			if (OnTLSCertNeeded != null) {
				OauthclientTLSCertNeededEventArgs e = new OauthclientTLSCertNeededEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._CANames = CANames;

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnTLSCertNeeded(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this,erE);
					}
					obj.f(ex);
				}

			}
		}


		/// <summary>
		/// Fire the TLSCertValidate event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnTLSCertValidate event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(String serverHost, String serverIP, bool[] accept) {
			// With no handler, accept[0] is never touched, so the caller's initial value decides
			// acceptance. Otherwise the handler's final Accept value is copied back, even after an
			// exception.
			if (OnTLSCertValidate != null) {
				OauthclientTLSCertValidateEventArgs e = new OauthclientTLSCertValidateEventArgs();
				e.Charset = obj.IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnTLSCertValidate(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this,erE);
					}
					obj.f(ex);
				}
				accept[0] = e._Accept;
			}
		}


		/// <summary>
		/// Fire the TLSEstablished event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnTLSEstablished event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(String host, String version, String ciphersuite, byte[] connectionId, bool[] abort) {
			// connectionId is placed in the args as given, and only abort[0] is copied back
			// afterwards.
			if (OnTLSEstablished != null) {
				OauthclientTLSEstablishedEventArgs e = new OauthclientTLSEstablishedEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnTLSEstablished(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the TLSEstablished event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this,erE);
					}
					obj.f(ex);
				}
				abort[0] = e._Abort;
			}
		}


		/// <summary>
		/// Fire the TLSHandshake event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnTLSHandshake event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(String host, bool[] abort) {
			// abort[0] is round-tripped through the args like accept in FireTLSCertValidate.
			if (OnTLSHandshake != null) {
				OauthclientTLSHandshakeEventArgs e = new OauthclientTLSHandshakeEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Abort = abort[0];

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnTLSHandshake(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the TLSHandshake event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this,erE);
					}
					obj.f(ex);
				}
				abort[0] = e._Abort;
			}
		}


		/// <summary>
		/// Fire the TLSPSK event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnTLSPSK event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(String host, String hint) {
			// Host and hint are inputs only; nothing is copied back after the handler.
			if (OnTLSPSK != null) {
				OauthclientTLSPSKEventArgs e = new OauthclientTLSPSKEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Hint = hint;

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSPSK, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnTLSPSK(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the TLSPSK event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this,erE);
					}
					obj.f(ex);
				}

			}
		}


		/// <summary>
		/// Fire the TLSShutdown event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnTLSShutdown event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(String host) {
			// No out value here; only the host is reported.
			if (OnTLSShutdown != null) {
				OauthclientTLSShutdownEventArgs e = new OauthclientTLSShutdownEventArgs();
				e.Charset = obj.IP();
				e._Host = host;

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnTLSShutdown(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the TLSShutdown event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this,erE);
					}
					obj.f(ex);
				}

			}
		}


		/// <summary>
		/// Fire the Wait event.
		/// </summary>
		/// <remarks>
		/// This method raises the OnWait event.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWait(int timeLeft, bool[] stop) {
			// timeLeft is passed in as given. stop[0] is seeded into the args and copied back
			// after the handler, so a handler can set Stop to end the wait.
			if (OnWait != null) {
				OauthclientWaitEventArgs e = new OauthclientWaitEventArgs();
				e.Charset = obj.IP();
				e._TimeLeft = timeLeft;
				e._Stop = stop[0];

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnWait, new Object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnWait(this, e);
					}
				} catch (Exception e2) {
					zi ex = new zi(e2, -1, "An unhandled error occurred in the Wait event handler: " + e2.Message);
					if (OnError != null) {
						OauthclientErrorEventArgs erE = new OauthclientErrorEventArgs();
						erE._ErrorCode = ex.p();
						erE._Description = ex.W();
						OnError(this,erE);
					}
					obj.f(ex);
				}
				stop[0] = e._Stop;
			}
		}


		/// <summary>
		/// The certificates that must be rejected as trust anchors..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			// Reached through the QOT interface. Each read wraps the result in a new
			// CertificateList, and a null inner result gives null. Only `zi` failures are
			// converted here.
			get {
				try {
					sbx220w.QnT qnt = ((QOT)obj).J();
					return qnt == null ? null : new CertificateList(qnt, false, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			// null clears the inner value. Otherwise the list's underlying object is cast to QnT,
			// and a wrapper holding another type fails the cast with InvalidCastException, which
			// this catch does not convert.
			set {
				try {
					obj.QG((value != null) ? ((sbx220w.QnT)value.GetUnderlyingObject()): null );
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The TLS client certificate chain..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList ClientChain {
			// Same wrap-on-read and unwrap-on-write pattern as BlockedCertificates, using the p
			// and Qf pair.
			get {
				try {
					sbx220w.QnT qnt = obj.p();
					return qnt == null ? null : new CertificateList(qnt, false, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.Qf((value != null) ? ((sbx220w.QnT)value.GetUnderlyingObject()): null );
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Returns the details of the underlying network connection..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Returns the details of the underlying network connection.")]
		public ConnectionInfo ConnectionInfo {
			// Read-only, and failures map to the Oauthclient-specific exception, unlike the
			// certificate lists. A new ConnectionInfo wraps each non-null result.
			get {
				try {
					sbx220w.QQr qqr = obj.Qy();
					return qqr == null ? null : new ConnectionInfo(qqr);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}
		/// <summary>
		/// The designer's ShouldSerialize convention: returning false keeps this property out of
		/// generated code even though it is read-only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			return false;
		}


		/// <summary>
		/// Contains custom parameters of the authorization request..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Contains custom parameters of the authorization request.")]
		public StringNameValuePairList CustomParameters {
			// No setter, so the collection can only be changed through the returned wrapper. A
			// null inner list reads as null.
			get {
				try {
					sbx220w.Qyi qyi = obj.GG();
					return qyi == null ? null : new StringNameValuePairList(qyi, false, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[Browsable(true)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto {
			// Read-only wrapper; the designer shows it, but the matching ShouldSerialize method
			// keeps it out of generated code.
			get {
				try {
					sbx220w.QOQ qoq = obj.QQ();
					return qoq == null ? null : new ExternalCrypto(qoq);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}


		/// <summary>
		/// Additional certificates for chain validation..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates {
			// Uses the K and QO pair; null and unwrap handling match BlockedCertificates.
			get {
				try {
					sbx220w.QnT qnt = obj.K();
					return qnt == null ? null : new CertificateList(qnt, false, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.QO((value != null) ? ((sbx220w.QnT)value.GetUnderlyingObject()): null );
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Additional CRLs for chain validation..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs {
			// CRL variant of the same pattern, unwrapping to Qnv instead of QnT.
			get {
				try {
					sbx220w.Qnv qnv = obj.a();
					return qnv == null ? null : new CRLList(qnv, false, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.Qw((value != null) ? ((sbx220w.Qnv)value.GetUnderlyingObject()): null );
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Additional OCSP responses for chain validation..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs {
			// OCSP variant, unwrapping to QnH.
			get {
				try {
					sbx220w.QnH qnh = obj.H();
					return qnh == null ? null : new OCSPResponseList(qnh, false, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.Qr((value != null) ? ((sbx220w.QnH)value.GetUnderlyingObject()): null );
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[Browsable(true)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("The proxy server settings.")]
		public ProxySettings Proxy {
			// Settings object wrapped on each read; changes go through the returned wrapper
			// because there is no setter.
			get {
				try {
					sbx220w.Dv dv = obj.b();
					return dv == null ? null : new ProxySettings(dv);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}


		/// <summary>
		/// The TLS server's certificate chain..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TLS server's certificate chain.")]
		public CertificateList ServerChain {
			// Read-only and built with true as the second wrapper argument. It is the only list
			// property here that passes true there.
			get {
				try {
					sbx220w.QnT qnt = obj.E();
					return qnt == null ? null : new CertificateList(qnt, true, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Manages network connection settings..
		/// </summary>
		[Browsable(true)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings {
			get {
				try {
					// Reached through the QOT interface like BlockedCertificates, with a new
					// wrapper on each read.
					sbx220w.Db db = ((sbx220w.QOT)obj).i();
					return db == null ? null : new SocketSettings(db);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}


		/// <summary>
		/// Manages TLS layer settings..
		/// </summary>
		[Browsable(true)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings {
			get {
				try {
					// Read-only TLSSettings wrapper; null inner result gives null.
					sbx220w.zQ zq = obj.x();
					return zq == null ? null : new TLSSettings(zq);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}


		/// <summary>
		/// A list of trusted certificates for chain validation..
		/// </summary>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates {
			// Uses the U and Qn pair; null clears, and a non-null value is unwrapped to QnT.
			get {
				try {
					sbx220w.QnT qnt = obj.U();
					return qnt == null ? null : new CertificateList(qnt, false, 0);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.Qn((value != null) ? ((sbx220w.QnT)value.GetUnderlyingObject()): null );
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <param name='AccessToken'>Contains the access token.</param>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Contains the access token.")]
		[DefaultValue("")]
		public string AccessToken {
			// Hidden from the designer and not serialized, yet writable, so a token can be
			// supplied in code.
			get {
				try {
					return obj.n();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.K(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='AuthURL'>Specifies the URL of the authorization server.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies the URL of the authorization server.")]
		[DefaultValue("")]
		public string AuthURL {
			// The constructor sets this to "" through obj.S, the same call as this setter.
			get {
				try {
					return obj.S();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.S(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='AutoRefresh'>Specifies whether access token should be automatically refreshed.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies whether access token should be automatically refreshed.")]
		[DefaultValue(true)]
		public Boolean AutoRefresh {
			// Defaults to true through obj.g(true) in the constructor, matching
			// DefaultValue(true).
			get {
				try {
					return obj.d();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.g(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='ClientID'>Client ID of the application which needs access to the protected resource.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Client ID of the application which needs access to the protected resource.")]
		[DefaultValue("")]
		public string ClientID {
			get {
				try {
					return obj.Z();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.H(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='ClientSecret'>Client secret of the application which needs access to the protected resource.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Client secret of the application which needs access to the protected resource.")]
		[DefaultValue("")]
		public string ClientSecret {
			get {
				try {
					return obj.GX();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.l(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='ExpiresAt'>The expiration time of access token.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The expiration time of access token.")]
		[DefaultValue("")]
		public string ExpiresAt {
			// A string, not a date type; the value passes straight through to and from the inner
			// object.
			get {
				try {
					return obj.Gl();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.p(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='ExpiresIn'>Returns access token lifetime in seconds.</param>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Returns access token lifetime in seconds.")]
		[ReadOnly(true)]
		[DefaultValue(0)]
		public int ExpiresIn {
			// Read-only, in seconds, and DefaultValue 0.
			get {
				try {
					return obj.Go();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='FailureResponse'>The web page showed to the user by the component on authorization failure.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The web page showed to the user by the component on authorization failure.")]
		[DefaultValue("")]
		public string FailureResponse {
			get {
				try {
					return obj.Gw();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.E(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='FIPSMode'>Reserved.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Reserved.")]
		[DefaultValue(false)]
		public Boolean FIPSMode {
			// Read through the zp interface but written through obj.d directly, the same setter
			// the constructor calls with false.
			get {
				try {
					return ((sbx220w.zp)obj).d();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.d(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='GrantType'>Specifies which protocol flow should be used to authorize the user.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies which protocol flow should be used to authorize the user.")]
		[DefaultValue(OauthclientGrantTypes.ogtAuthorizationCode)]
		public OauthclientGrantTypes GrantType {
			// Stored in the inner object as an int; the enum casts convert in both directions, so
			// any int the inner object holds comes back as that enum value.
			get {
				try {
					return (OauthclientGrantTypes) obj.GP();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.O((int) value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='IDToken'>Contains the ID Token parameter for JWT.</param>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Contains the ID Token parameter for JWT.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string IDToken {
			// Read-only and hidden; the value comes straight from the inner object.
			get {
				try {
					return obj.GQ();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='KeepAlivePolicy'>Defines the keep-alive handling policy.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Defines the keep-alive handling policy.")]
		[DefaultValue(OauthclientKeepAlivePolicies.ckapStandardDefined)]
		public OauthclientKeepAlivePolicies KeepAlivePolicy {
			get {
				try {
					// Stored as an int through obj.f, the same setter the constructor calls with
					// 0.
					return (OauthclientKeepAlivePolicies) obj.Gc();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.f((int) value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='Password'>The connecting user's authentication password.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The connecting user's authentication password.")]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					return obj.GB();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.VI(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='RedirectURL'>The URL where the user is redirected after authorization.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The URL where the user is redirected after authorization.")]
		[DefaultValue("")]
		public string RedirectURL {
			get {
				try {
					return obj.Ge();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.VJ(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='RefreshToken'>The refresh token, to be used to automatically obtain new access token.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The refresh token, to be used to automatically obtain new access token.")]
		[DefaultValue("")]
		public string RefreshToken {
			get {
				try {
					return obj.Gi();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.VY(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='Scope'>The scope of the request to be authorized.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The scope of the request to be authorized.")]
		[DefaultValue("")]
		public string Scope {
			get {
				try {
					return obj.Gv();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.VK(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='State'>Specifies the state parameter of the authorization request or response.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies the state parameter of the authorization request or response.")]
		[DefaultValue("")]
		public string State {
			get {
				try {
					return obj.Gu();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.Vu(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='SuccessResponse'>The web page showed to the user by the component on authorization success.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The web page showed to the user by the component on authorization success.")]
		[DefaultValue("")]
		public string SuccessResponse {
			get {
				try {
					return obj.GJ();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.Vq(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='Timeout'>Specifies waiting timeout (in milliseconds).</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies waiting timeout (in milliseconds).")]
		[DefaultValue(120000)]
		public int Timeout {
			// Milliseconds; the constructor's 120000 gives the two-minute default.
			get {
				try {
					return obj.GY();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.VS(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='TokenType'>Returns the access token type.</param>
		[Browsable(false)]
		[Category("OAuthClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Returns the access token type.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string TokenType {
			// Read-only and hidden; the value comes straight from the inner object.
			get {
				try {
					return obj.Gn();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='TokenURL'>Specifies the URL of the token endpoint.</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies the URL of the token endpoint.")]
		[DefaultValue("")]
		public string TokenURL {
			get {
				try {
					return obj.GS();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.Vm(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}

		/// <param name='Username'>The connecting user's username (login name).</param>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The connecting user's username (login name).")]
		[DefaultValue("")]
		public string Username {
			get {
				try {
					return obj.Gh();
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
			set {
				try {
					obj.Vg(value);
				} catch (zi e) {
					throw new SecureBlackboxOauthclientException(e);
				}
			}
		}


		/// <summary>
		/// Launches the default browser to sign-in to the authorization server.
		/// </summary>
		public bool Authorize() {
			// The first call on an instance whose constructor did not mark the key step done runs
			// f.L with the stored key, which may still be null. Later calls skip it. Config and
			// DoAction repeat this preamble.
			if (!rtk_pass) {
				f.L(607, typeof(Oauthclient), (String) rtk);
				rtk_pass = true;
			}
			try {
				// The result of obj.Y() is returned directly; a `zi` failure becomes the
				// Oauthclient-specific exception.
				return (obj.Y());
			} catch (zi e) {
				throw new SecureBlackboxOauthclientException(e);
			}
		}

		/// <param name='configurationString'>Configuration parameter string.</param>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				f.L(607, typeof(Oauthclient), (String) rtk);
				rtk_pass = true;
			}
			// The exact string "NodeID" is answered from r.A() without reaching the inner object.
			// Every other string goes to the zp interface's S.
			if (configurationString == "NodeID")
				return r.A();
            try {
				return (((sbx220w.zp)obj).S(configurationString));
			} catch (zi e) {
				throw new SecureBlackboxOauthclientException(e);
			}
		}

		/// <summary>
		/// Executes custom command according to specified parameters.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				f.L(607, typeof(Oauthclient), (String) rtk);
				rtk_pass = true;
			}
			try {
				// actionID and actionParams pass through unchanged, and the inner object's string
				// result is returned as is.
				return (obj.kA(actionID, actionParams));
			} catch (zi e) {
				throw new SecureBlackboxOauthclientException(e);
			}
		}

   }
}
