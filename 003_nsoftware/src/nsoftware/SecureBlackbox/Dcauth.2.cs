/*
 * Wraps an internal engine object (Qrc) as a designer-friendly component that takes in signing
 * requests, raises callbacks while it processes them, and exposes the result. The constructor
 * first creates the engine with a shared sync object and resets its settings. It then settles the
 * license state through one of three paths: a supplied runtime key, the host check in Qyy, or a
 * LicenseManager validation. The engine calls back into the public Fire* methods, which build an
 * event-args object, run the user handler (on a UI thread when InvokeThrough is set) and copy any
 * handler answers back through one-element arrays. Properties and methods forward to engine
 * members and rethrow the engine's zi exceptions as SecureBlackbox exception types.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// OnTLSShutdown is the event the designer opens by default; the LicenseProvider attribute
	/// names the type LicenseManager.Validate consults for this class.
	/// </summary>
	[DefaultEvent("OnTLSShutdown")]
	[LicenseProviderAttribute(typeof(DcauthExtraValues))]
	public class Dcauth : System.ComponentModel.Component, IDisposable, QrK, za
	{
		/// <summary>
		/// The engine that does the actual work. The constructor creates it and it lives until
		/// MyDispose, so every property and method assumes it is not null.
		/// </summary>
		private Qrc obj;
		/// <summary>
		/// Lock object shared with the engine at construction. Each Fire* method holds it while
		/// waiting for a marshaled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Cached runtime key. It is set from the constructor argument, the RuntimeLicense setter
		/// or a lazy lookup in the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by the direct LicenseManager.Validate call. MyDispose disposes it and
		/// then clears it.
		/// </summary>
		private System.ComponentModel.License lob;
    /// <summary>
    /// Key passed to LicenseManager.LockContext and UnlockContext; the unlock only succeeds with
    /// the same object, so it is static and never replaced.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Fallback used when httpCtx is null. As written it always yields null.
		/// </summary>
		static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set and otherwise the fallback; any exception yields null.
		/// With both as shown the result is null, so the constructor takes the direct Validate
		/// branch.
		/// </summary>
		static object GetHttpContext()	{
			try	{
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Static and shared by all instances. No shown code assigns it, so it stays null.
		/// </summary>
		private static object httpCtx = null;

    /// <summary>
    /// The three shorter constructors all chain to the full one, passing null for whichever
    /// argument they omit.
    /// </summary>
    public Dcauth() : this((System.ComponentModel.IContainer) null, (string) null) {
    }

    public Dcauth(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {
    }

    public Dcauth(System.ComponentModel.IContainer container) : this(container, (string) null) {
    }

    private bool rtk_pass = false;

    /// <summary>
    /// Order matters here: container registration, the c.L call and engine setup all happen before
    /// any licensing decision. The license path then leaves rtk_pass either true or false; if
    /// false, the first Config, DoAction or ProcessRequest call runs f.L.
    /// </summary>
    public Dcauth(System.ComponentModel.IContainer container, string rtk) {
      // With a container the component is added to it, so the container's disposal also disposes
      // this component.
      bool cond = container == null;
      if (!cond) {
        container.Add(this);
      }
      // Runs before the engine is created on every construction path.
      sbx220w.c.L();
      try {
        syncObj = new object();
        // The engine receives this component, so it can call the Fire* methods, and the shared
        // lock used when marshaling events.
        obj = new Qrc(this, syncObj);
        // Resets ClaimedSigningTime, FIPSMode, Input, InputEncoding, KeyId, KeySecret,
        // OutputEncoding, Profile, StorageId and TimestampServer through their engine setters,
        // matching their DefaultValue attributes. A zi thrown by any of these is caught below and
        // ends the resets early without failing construction.
        obj.VJ("");
        obj.d(false);
        obj.E("");
        obj.O(0);
        obj.H("");
        obj.l("");
        obj.f(0);
        obj.VV("");
        obj.p("");
        obj.VI("");
      }
      catch (zi) {
      }
      // When Qyy.H() returns true, no key or LicenseManager check happens and rtk_pass is set at
      // once.
      cond = !Qyy.H();
      if (!cond) {
        rtk_pass = true;
      }
      else {
        // A non-null key, even an empty one, is stored, registered with f.L under 999 and this
        // type, and handed to c.A. rtk_pass is then set so later methods skip f.L.
        cond = rtk == null;
        if (!cond) {
          this.rtk = rtk;
          f.L(999, typeof(Dcauth), rtk);
          rtk_pass = true;
          c.A(rtk);
        }
        else {
          // The swapped-context branch runs only when an HTTP context object exists and
          // LicenseManager reports runtime usage. Otherwise, including at design time, the direct
          // Validate below is used.
          cond = GetHttpContext() == null || System.ComponentModel.LicenseManager.CurrentContext.UsageMode != System.ComponentModel.LicenseUsageMode.Runtime;
          if (!cond) {
            bool lockTaken = false;
            try {
              // Locking on the LicenseManager type keeps other threads using the same lock from
              // seeing the temporary context. lockTaken records whether Exit is owed even if Enter
              // is interrupted.
              System.Threading.Monitor.Enter(typeof(System.ComponentModel.LicenseManager), ref lockTaken);
              // Saved so the finally block can restore the process-wide context whatever Validate
              // does.
              System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;
              try {
                try {
                  // Installs an O instance as the license context, then locks the context so it
                  // cannot be changed until UnlockContext is called with the same key.
                  System.ComponentModel.LicenseManager.CurrentContext = new O();
                  System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                  // In this branch the returned license is not kept in lob, and any exception is
                  // caught, so construction continues whether or not validation succeeds.
                  System.ComponentModel.LicenseManager.Validate(typeof(Dcauth), this);
                }
                catch (System.Exception) {
                }
              }
              finally {
                // Unlocks before restoring: while the context is locked, setting CurrentContext
                // throws, so the reverse order would fail.
                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.CurrentContext = savedContext;
              }
            } finally {
              // Exit is called only when Enter really took the lock; otherwise Monitor.Exit would
              // throw.
              cond = !lockTaken;
              if (!cond) System.Threading.Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
            }
          }
          else {
            // LicenseManager.Validate throws when no valid license is granted. That exception
            // leaves the constructor after the engine has already been created.
            lob = System.ComponentModel.LicenseManager.Validate(typeof(Dcauth), this);
          }
        }
      }
    }
    

        /// <summary>
        /// Releases the license first, then the engine. Clearing lob makes a second call skip the
        /// license, but obj is not cleared, so the engine's Dispose can run again.
        /// </summary>
        private void MyDispose()
        {
			bool cond = lob == null;
			if (!cond) {
                lob.Dispose();
                lob=null;
            }
			cond = obj == null;

			if(!cond) obj.Dispose();
		}

        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("DCAuth")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        public string RuntimeLicense {
        // Lazy getter: a cached non-empty key is returned as is; otherwise the key is looked up
        // through f.S under 999 and this type, and a non-empty result is cached and sent to c.A.
        get{
			bool cond = rtk == null || rtk.Length <= 0;
			if(!cond) return rtk;
            int code = 0;
            try {
                // Any exception from the lookup is swallowed, leaving rtk as it was before the
                // call. The code out-variable is not read afterwards.
                rtk = f.S(999, typeof(Dcauth), ref code);
            } catch(Exception) {}

            cond = String.IsNullOrEmpty(rtk);
			if(!cond) {
				c.A(rtk);
			}
			// Never returns null. A missing key reads as "", which matches the DefaultValue
			// attribute.
			return rtk == null ? "" : rtk;

        }
        // Three cases. "-" clears the cached key and sends "" to c.A. Null or "" is ignored, so
        // the previous key stays. Any other value replaces the key and is sent to c.A. For
        // example, setting "-" and then reading makes the getter run the f.S lookup again.
        set {
			bool cond = value != "-";
			if(!cond) {
				rtk = null;
				c.A("");
			} else {
				cond = value == null || value.Length <= 0;
				if(!cond) {
					rtk = value;
					c.A(rtk);
				}
			}	
		}
        }

		/// <summary>
		/// The finally block makes base.Dispose run even when MyDispose throws, so the component is
		/// still removed from its container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}	
		}

        [Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutDcauthTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyName(true)]
        [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
        public string About {
        // Fixed text; the empty setter lets the designer's property grid treat the value as
        // editable without storing anything.
        get { return "SecureBlackbox 2022 [Build 8874]"; }
        set { }
        }

        #region Events

        /// <summary>
        /// Every event below uses its own delegate type and args class. Each is raised only through
        /// the matching Fire* method, which the engine calls.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, DcauthSupercoreInterceptEventArgs e);
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        public delegate void OnCustomParametersReceivedHandler(object sender, DcauthCustomParametersReceivedEventArgs e);
        [Description("Passes custom request parameters to the application.")]
        public event OnCustomParametersReceivedHandler OnCustomParametersReceived;

        public delegate void OnErrorHandler(object sender, DcauthErrorEventArgs e);
        [Description("Reports information about errors during request processing or signing.")]
        public event OnErrorHandler OnError;

        public delegate void OnExternalSignHandler(object sender, DcauthExternalSignEventArgs e);
        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign;

        public delegate void OnKeySecretNeededHandler(object sender, DcauthKeySecretNeededEventArgs e);
        [Description("Requests the key secret from the application.")]
        public event OnKeySecretNeededHandler OnKeySecretNeeded;

        public delegate void OnNotificationHandler(object sender, DcauthNotificationEventArgs e);
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        public delegate void OnParameterReceivedHandler(object sender, DcauthParameterReceivedEventArgs e);
        [Description("Passes a standard request parameter to the user code.")]
        public event OnParameterReceivedHandler OnParameterReceived;

        public delegate void OnSignRequestHandler(object sender, DcauthSignRequestEventArgs e);
        [Description("This event signifies the processing of an atomic signing request.")]
        public event OnSignRequestHandler OnSignRequest;

        public delegate void OnSignRequestCompletedHandler(object sender, DcauthSignRequestCompletedEventArgs e);
        [Description("This event signifies completion of the processing of an atomic signing request.")]
        public event OnSignRequestCompletedHandler OnSignRequestCompleted;

        public delegate void OnTimestampRequestHandler(object sender, DcauthTimestampRequestEventArgs e);
        [Description("Fires when the component is ready to request a timestamp from an external TSA.")]
        public event OnTimestampRequestHandler OnTimestampRequest;

        public delegate void OnTLSCertNeededHandler(object sender, DcauthTLSCertNeededEventArgs e);
        [Description("Fires when a remote TLS party requests a client certificate.")]
        public event OnTLSCertNeededHandler OnTLSCertNeeded;

        public delegate void OnTLSCertValidateHandler(object sender, DcauthTLSCertValidateEventArgs e);
        [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;

        public delegate void OnTLSEstablishedHandler(object sender, DcauthTLSEstablishedEventArgs e);
        [Description("Fires when a TLS handshake with Host successfully completes.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;

        public delegate void OnTLSHandshakeHandler(object sender, DcauthTLSHandshakeEventArgs e);
        [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;

        public delegate void OnTLSShutdownHandler(object sender, DcauthTLSShutdownEventArgs e);
        [Description("Reports the graceful closure of a TLS connection.")]
        public event OnTLSShutdownHandler OnTLSShutdown;

        /// <summary>
        /// When null, or when called on the control's own thread, handlers run on the firing
        /// thread. Otherwise they are marshaled to the control's thread.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Windows.Forms.Control InvokeThrough {
        get { return invoker; }
        set { invoker = value; }
        }
		private System.Windows.Forms.Control invoker = null;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
		  // Forwards to the engine; this component keeps no copy of the value.
		  get { return obj.O(); }
		  set { obj.a(value); }
        }
		
		/// <summary>
		/// Template for every Fire* method. It returns at once when no handler is attached.
		/// Otherwise it builds the args with the engine's charset and calls the handler, marshaled
		/// when needed. A handler exception is converted to a zi with code -1, reported through
		/// OnError and passed to the engine through obj.f.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId,string id,object sbbObj)
		{
			object lockObj = null;
			// Checking for subscribers first skips building the args object when nobody listens.
			bool cond = OnSupercoreIntercept != null;
			if (!cond) {
			} else {
				DcauthSupercoreInterceptEventArgs e = new DcauthSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// InvokeRequired is true only when the caller is not on the control's thread,
					// so direct calls from the UI thread avoid the marshal and the lock.
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							// syncObj is held for the whole marshaled call, so other engine code
							// locking the same object waits until the handler returns.
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							// The handler runs asynchronously on the UI thread. This thread calls
							// zz.H with the lock and 10 on each pass until IsCompleted turns true.
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							// EndInvoke finishes the call, and an exception thrown in the handler
							// reaches the catch below.
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						// Direct, same-thread call.
						OnSupercoreIntercept(this,e);
					}
				} catch (Exception ex) {
					// The -1 code and message prefix identify a handler failure as opposed to an
					// engine error.
					zi x=new zi(ex,-1,"An unhandled error occurred in the SupercoreIntercept event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						// OnError is raised directly, not through InvokeThrough or FireError, so
						// it runs on the current thread. An exception it throws leaves this method
						// before obj.f is reached.
						OnError(this,ea);
					}
					// The wrapped error goes to the engine whether or not an OnError handler
					// exists.
					obj.f(x);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCustomParametersReceived(string value)
		{
			object lockObj = null;
			bool cond = OnCustomParametersReceived != null;
			if (!cond) {
			} else {
				DcauthCustomParametersReceivedEventArgs e = new DcauthCustomParametersReceivedEventArgs();
				e.Charset = obj.IP();
				e._Value = value;
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnCustomParametersReceived, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnCustomParametersReceived(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the CustomParametersReceived event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
			}
		}

		/// <summary>
		/// Unlike the other Fire* methods, a failing OnError handler is not reported back through
		/// OnError, which would recurse; it goes only to obj.f.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode,string description)
		{
			object lockObj = null;
			bool cond = OnError != null;
			if (!cond) {
			} else {
				DcauthErrorEventArgs e = new DcauthErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;e._Description = description;
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnError(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the Error event handler: "+ex.Message);
					obj.f(x);
				}
			}
		}

		/// <summary>
		/// signedData is a one-element in/out slot. Its first item seeds the args, and whatever the
		/// handler leaves is written back, so the engine can read the external signature.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId,string hashAlgorithm,string pars,string methodPars,string data,string[] signedData)
		{
			object lockObj = null;
			bool cond = OnExternalSign != null;
			if (!cond) {
			} else {
				DcauthExternalSignEventArgs e = new DcauthExternalSignEventArgs();
				e.Charset = obj.IP();
				// Reads signedData[0] even when the array is empty, so callers must pass at least
				// one element.
				e._OperationId = operationId;e._HashAlgorithm = hashAlgorithm;e._Pars = pars;e._MethodPars = methodPars;e._Data = data;e._SignedData = signedData[0];
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnExternalSign(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the ExternalSign event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
				// Runs after the try/catch, so a value the handler set before throwing is still
				// returned to the engine. With no subscribers, signedData is left untouched.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// keySecret[0] carries the current secret in and the handler's answer out, with the same
		/// copy-back rule as FireExternalSign.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireKeySecretNeeded(string keyId,string[] keySecret)
		{
			object lockObj = null;
			bool cond = OnKeySecretNeeded != null;
			if (!cond) {
			} else {
				DcauthKeySecretNeededEventArgs e = new DcauthKeySecretNeededEventArgs();
				e.Charset = obj.IP();
				e._KeyId = keyId;e._KeySecret = keySecret[0];
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnKeySecretNeeded, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnKeySecretNeeded(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the KeySecretNeeded event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
				// Written back even when the handler threw. For example, a slot holding "" and a
				// handler that assigns a secret leaves that secret in keySecret[0].
				keySecret[0] = e._KeySecret;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID,string eventParam)
		{
			object lockObj = null;
			bool cond = OnNotification != null;
			if (!cond) {
			} else {
				DcauthNotificationEventArgs e = new DcauthNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;e._EventParam = eventParam;
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnNotification(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the Notification event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireParameterReceived(string name,string value)
		{
			object lockObj = null;
			bool cond = OnParameterReceived != null;
			if (!cond) {
			} else {
				DcauthParameterReceivedEventArgs e = new DcauthParameterReceivedEventArgs();
				e.Charset = obj.IP();
				e._Name = name;e._Value = value;
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnParameterReceived, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnParameterReceived(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the ParameterReceived event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
			}
		}

		/// <summary>
		/// allow[0] seeds the args' allow flag and receives the handler's decision, so the engine
		/// can check it after this call returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignRequest(int method,string hashAlgorithm,byte[] hash,string keyID,string pars,string methodPars,bool[] allow)
		{
			object lockObj = null;
			bool cond = OnSignRequest != null;
			if (!cond) {
			} else {
				DcauthSignRequestEventArgs e = new DcauthSignRequestEventArgs();
				e.Charset = obj.IP();
				e._Method = method;e._HashAlgorithm = hashAlgorithm;e._Hash = hash;e._KeyID = keyID;e._Pars = pars;e._MethodPars = methodPars;e._Allow = allow[0];
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnSignRequest, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnSignRequest(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the SignRequest event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
				// The handler's final value wins. For example, allow[0] = true and a handler that
				// sets it to false leaves false here. With no subscriber the original value stays.
				allow[0] = e._Allow;
			}
		}

		/// <summary>
		/// Information only: nothing is copied back from the args after the handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignRequestCompleted(int method,string hashAlgorithm,byte[] hash,string keyID,string pars,string methodPars,byte[] signature)
		{
			object lockObj = null;
			bool cond = OnSignRequestCompleted != null;
			if (!cond) {
			} else {
				DcauthSignRequestCompletedEventArgs e = new DcauthSignRequestCompletedEventArgs();
				e.Charset = obj.IP();
				e._Method = method;e._HashAlgorithm = hashAlgorithm;e._Hash = hash;e._KeyID = keyID;e._Pars = pars;e._MethodPars = methodPars;e._Signature = signature;
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnSignRequestCompleted, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnSignRequestCompleted(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the SignRequestCompleted event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
			}
		}

		/// <summary>
		/// Two one-element slots work in both directions: the timestamp response and the
		/// suppress-default flag.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(string TSA,string timestampRequest,string[] timestampResponse,bool[] suppressDefault)
		{
			object lockObj = null;
			bool cond = OnTimestampRequest != null;
			if (!cond) {
			} else {
				DcauthTimestampRequestEventArgs e = new DcauthTimestampRequestEventArgs();
				e.Charset = obj.IP();
				e._TSA = TSA;e._TimestampRequest = timestampRequest;e._TimestampResponse = timestampResponse[0];e._SuppressDefault = suppressDefault[0];
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnTimestampRequest, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnTimestampRequest(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the TimestampRequest event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
				// Both slots are updated even if the handler threw. A handler that supplies a
				// response and sets suppress to true returns both to the engine.
				timestampResponse[0] = e._TimestampResponse;
				suppressDefault[0] = e._SuppressDefault;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host,string CANames)
		{
			object lockObj = null;
			bool cond = OnTLSCertNeeded != null;
			if (!cond) {
			} else {
				DcauthTLSCertNeededEventArgs e = new DcauthTLSCertNeededEventArgs();
				e.Charset = obj.IP();
				e._Host = host;e._CANames = CANames;
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnTLSCertNeeded(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the TLSCertNeeded event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
			}
		}

		/// <summary>
		/// accept[0] starts as the engine's own verdict and ends as the handler's choice.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost,string serverIP,bool[] accept)
		{
			object lockObj = null;
			bool cond = OnTLSCertValidate != null;
			if (!cond) {
			} else {
				DcauthTLSCertValidateEventArgs e = new DcauthTLSCertValidateEventArgs();
				e.Charset = obj.IP();
				e._ServerHost = serverHost;e._ServerIP = serverIP;e._Accept = accept[0];
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnTLSCertValidate(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the TLSCertValidate event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
				// Copied back only when a handler is attached; otherwise the engine's verdict
				// stands unchanged.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// abort[0] lets the handler ask to cancel an established connection. It is seeded from the
		/// caller and copied back after the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host,string version,string ciphersuite,byte[] connectionId,bool[] abort)
		{
			object lockObj = null;
			bool cond = OnTLSEstablished != null;
			if (!cond) {
			} else {
				DcauthTLSEstablishedEventArgs e = new DcauthTLSEstablishedEventArgs();
				e.Charset = obj.IP();
				e._Host = host;e._Version = version;e._Ciphersuite = ciphersuite;e._ConnectionId = connectionId;e._Abort = abort[0];
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnTLSEstablished(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the TLSEstablished event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// Same abort copy-back as FireTLSEstablished, used before the handshake starts.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host,bool[] abort)
		{
			object lockObj = null;
			bool cond = OnTLSHandshake != null;
			if (!cond) {
			} else {
				DcauthTLSHandshakeEventArgs e = new DcauthTLSHandshakeEventArgs();
				e.Charset = obj.IP();
				e._Host = host;e._Abort = abort[0];
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnTLSHandshake(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the TLSHandshake event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// Only the host is passed, and nothing is returned to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)
		{
			object lockObj = null;
			bool cond = OnTLSShutdown != null;
			if (!cond) {
			} else {
				DcauthTLSShutdownEventArgs e = new DcauthTLSShutdownEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				try {
					cond=(invoker!=null && invoker.InvokeRequired);
					if (cond) {
						bool locked = false;
						try {
							Monitor.Enter(lockObj = this.syncObj,ref locked);
							IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new object [] { this, e });
							while (!ar.IsCompleted) zz.H(this.syncObj, 10);
							invoker.EndInvoke(ar);
						} finally { cond=locked; if (cond) Monitor.Exit(lockObj); }
					} else {
						OnTLSShutdown(this,e);
					}
				} catch (Exception ex) {
					zi x=new zi(ex,-1,"An unhandled error occurred in the TLSShutdown event handler: "+ex.Message);
					cond=(OnError!=null);
					if (cond) {
						DcauthErrorEventArgs ea=new DcauthErrorEventArgs();
						ea._ErrorCode=x.p();
						ea._Description=x.W();
						OnError(this,ea);
					}
					obj.f(x);
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("DCAuth")]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto {
			// Each read wraps the engine object in a new ExternalCrypto, so two reads give
			// different wrappers over the same underlying object. Null stays null.
			get {
				try {
					QOQ retval = obj.DP();
					return retval == null ? null : new ExternalCrypto(retval);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}

		/// <summary>
		/// Returning false stops the designer from writing this read-only object into generated
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
        /// <summary>
        /// The proxy server settings.
        /// </summary>

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("DCAuth")]
        [Description("The proxy server settings.")]
        public ProxySettings Proxy {
			get {
				try {
					Dv retval = obj.Du();
					return retval == null ? null : new ProxySettings(retval);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}
        /// <summary>
        /// The certificate to be used for signing.
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("DCAuth")]
        [Description("The certificate to be used for signing.")]
        public Certificate SigningCertificate {
			// The getter wraps the engine's certificate in a new Certificate object. The setter
			// below passes the unwrapped object, or null to clear it.
			get {
				try {
					Qnc retval = obj.Dw();
					return retval == null ? null : new Certificate(retval);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.Z(value != null ? value.Unwrap() : null);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}

        /// <summary>
        /// Serialized only while a certificate is set; null means nothing is written.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {
			return SigningCertificate != null;
		}
        /// <summary>
        /// The signing certificate chain.
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("DCAuth")]
        [Description("The signing certificate chain.")]
        public CertificateList SigningChain {
			// This property and the chain properties below convert zi into the general
			// SecureBlackboxException, not the Dcauth-specific type used elsewhere.
			get {
				try {
					QnT retval = obj.De();
					// The second argument is false here and for TLSClientChain but true for
					// TLSServerChain; the wrapper receives it as given.
					return retval == null ? null : new CertificateList(retval, false, 0);
				} catch (zi x) {
					throw new SecureBlackboxException(x);
				}
			}
			set {
				try {
					// The setter assumes the list's underlying object is a QnT. Another type would
					// cause an InvalidCastException, which the zi catch does not convert.
					obj.VB(value != null ? (QnT) value.GetUnderlyingObject() : null);
				} catch (zi x) {
					throw new SecureBlackboxException(x);
				}
			}
		}
        /// <summary>
        /// Manages network connection settings.
        /// </summary>

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("DCAuth")]
        [Description("Manages network connection settings.")]
        public SocketSettings SocketSettings {
			get {
				try {
					Db retval = obj.Dy();
					return retval == null ? null : new SocketSettings(retval);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}
        /// <summary>
        /// The TLS client certificate chain.
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("DCAuth")]
        [Description("The TLS client certificate chain.")]
        public CertificateList TLSClientChain {
			get {
				try {
					// Same wrapping and setter rules as SigningChain, using the engine's TLS
					// client chain.
					QnT retval = obj.Dj();
					return retval == null ? null : new CertificateList(retval, false, 0);
				} catch (zi x) {
					throw new SecureBlackboxException(x);
				}
			}
			set {
				try {
					obj.VY(value != null ? (QnT) value.GetUnderlyingObject() : null);
				} catch (zi x) {
					throw new SecureBlackboxException(x);
				}
			}
		}
        /// <summary>
        /// The TLS server's certificate chain.
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("DCAuth")]
        [Description("The TLS server's certificate chain.")]
        public CertificateList TLSServerChain {
			get {
				try {
					QnT retval = obj.Dc();
					// Read-only with no setter, so the server chain can only be seen, not
					// replaced, through this component.
					return retval == null ? null : new CertificateList(retval, true, 0);
				} catch (zi x) {
					throw new SecureBlackboxException(x);
				}
			}
		}
        /// <summary>
        /// Manages TLS layer settings.
        /// </summary>

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("DCAuth")]
        [Description("Manages TLS layer settings.")]
        public TLSSettings TLSSettings {
			get {
				try {
					zQ retval = obj.Dr();
					return retval == null ? null : new TLSSettings(retval);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}
        /// <summary>
        /// The signing time from the signer's computer.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("The signing time from the signer's computer.")]
        [DefaultValue("")]
        public string ClaimedSigningTime {
			// Plain pass-through. Its setter is the same engine call the constructor uses to reset
			// the value to "".
			get {
				try {
					return obj.Do();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.VJ(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Reserved.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("Reserved.")]
        [DefaultValue(false)]
        public bool FIPSMode {
			get {
				try {
					return obj.d();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.d(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Contains the signing request to process.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("Contains the signing request to process.")]
        [DefaultValue("")]
        public string Input {
			get {
				try {
					return obj.Dv();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.E(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Specifies request encoding.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("Specifies request encoding.")]
        [DefaultValue(DcauthInputEncodings.encNone)]
        public DcauthInputEncodings InputEncoding {
			get {
				try {
					// The engine keeps a plain int and the cast takes it as is. A value with no
					// matching DcauthInputEncodings member still casts without error.
					return (DcauthInputEncodings) obj.Dh();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					// The enum's integer value goes straight to the engine, which is why the
					// constructor's O(0) default matches encNone here only if encNone is 0.
					obj.O((int) value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Specifies the KeyID of the pre-shared authentication key.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("Specifies the KeyID of the pre-shared authentication key.")]
        [DefaultValue("")]
        public string KeyId {
			get {
				try {
					return obj.DB();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.H(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// The pre-shared authentication key.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("The pre-shared authentication key.")]
        [DefaultValue("")]
        public string KeySecret {
			get {
				try {
					return obj.DN();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.l(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Contains the output of the request processing.
        /// </summary>

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Category("DCAuth")]
        [Description("Contains the output of the request processing.")]
        [DefaultValue("")]
        public string Output {
			// Read-only. The value comes from the engine each time it is read.
			get {
				try {
					return obj.DT();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Specifies response encoding.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("Specifies response encoding.")]
        [DefaultValue(DcauthOutputEncodings.encNone)]
        public DcauthOutputEncodings OutputEncoding {
			get {
				try {
					return (DcauthOutputEncodings) obj.Ds();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.f((int) value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Specifies the policies to use when processing requests.
        /// </summary>

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Category("DCAuth")]
        [Description("Specifies the policies to use when processing requests.")]
        [DefaultValue(0)]
        public int Policies {
			// Not among the values the constructor resets, so its starting value is whatever the
			// engine gives.
			get {
				try {
					return obj.DA();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.VR(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Specifies a pre-defined profile to apply when creating the signature.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        [DefaultValue("")]
        public string Profile {
			get {
				try {
					return obj.DG();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.VV(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// Specifies the signing certificate residing in an alternative location.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("Specifies the signing certificate residing in an alternative location.")]
        [DefaultValue("")]
        public string StorageId {
			get {
				try {
					return obj.DX();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.p(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
        /// <summary>
        /// The address of the timestamping server.
        /// </summary>

        [Browsable(true)]
        [Category("DCAuth")]
        [Description("The address of the timestamping server.")]
        [DefaultValue("")]
        public string TimestampServer {
			get {
				try {
					return obj.Dm();
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
			set {
				try {
					obj.VI(value);
				} catch (zi x) {
					throw new SecureBlackboxDcauthException(x);
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Like DoAction and ProcessRequest, it first runs f.L with the cached key if none of the
		/// constructor's license paths set rtk_pass. It sets the flag afterwards, so f.L runs at
		/// most once per instance through these methods.
		/// </summary>
		public string Config(string configurationString) {
			// rtk may still be null here when no key was supplied; f.L receives it as is.
			bool cond = rtk_pass;
			if (!cond) {
				f.L(999, typeof(Dcauth), rtk);
				rtk_pass = true;
			}
			// The exact, case-sensitive string "NodeID" is answered by r.A() without consulting
			// the engine. Every other string goes to the engine's zp interface.
			cond = configurationString != "NodeID";
			if (!cond) return r.A();
			try {
				// The result is cast to String, so a non-string answer from the engine would throw
				// InvalidCastException, not the Dcauth exception.
				return (String)((zp)obj).S(configurationString);
			} catch (zi x) {
				throw new SecureBlackboxDcauthException(x);
			}
		}

		/// <summary>
		/// Passes both strings to the engine unchanged and returns its answer. Only zi failures are
		/// converted.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			bool cond = rtk_pass;
			if (!cond) {
				f.L(999, typeof(Dcauth), rtk);
				rtk_pass = true;
			}
			try {
				return obj.kA(actionID,actionParams);
			} catch (zi x) {
				throw new SecureBlackboxDcauthException(x);
			}
		}
		/// <summary>
        /// Handles raw incoming request data and prepares the output.
        /// </summary>

        public void ProcessRequest() {
			// Runs the engine's processing step. The Fire* callbacks above can fire on this thread
			// while the call is in progress.
			bool cond = rtk_pass;
			if (!cond) {
				f.L(999, typeof(Dcauth), rtk);
				rtk_pass = true;
			}
			try {
				obj.Dq();
			} catch (zi x) {
				throw new SecureBlackboxDcauthException(x);
			}
		}

		#endregion
	}

}
