/*
 * Wraps a Qaw instance in a Component, so a SAML identity-provider server can be set up in code or
 * in a forms designer, started, stopped and listened to through .NET events. The constructor
 * creates the shared lock object and the Qaw, pushes default settings into it, then runs a license
 * check. Each public method repeats a one-time license step guarded by rtk_pass and then forwards
 * to Qaw. Properties are thin getters and setters over Qaw that turn zi exceptions into the
 * component's public exception types. The public Fire methods raise the events: each builds an
 * event-args object, calls the handler directly or through the InvokeThrough control, routes
 * handler failures to OnError, and copies single-element array values back. Dispose releases the
 * license object and then the Qaw.
 */
#region Using Directives
using nsoftware.SecureBlackbox;
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using sbx220w;
using System.IO;
#endregion

namespace nsoftware.SecureBlackbox
{	
	/// <summary>SAML IdP-server implementation, supports both IdP-initiated and SP-initiated SSO. </summary>
	[LicenseProvider(typeof(SamlidpserverExtraValues))]
	[DefaultEvent("OnVerifyCredentials")]
	public class Samlidpserver : Component, IDisposable, QaG, za {
	    /// <summary>
	    /// Target of every property getter, setter and method below; created in the constructor
	    /// with this component and syncObj. It stays null if new Qaw throws a zi, because the
	    /// constructor catches that, which is why MyDispose checks it before disposing.
	    /// </summary>
	    private Qaw obj;
	    /// <summary>
	    /// Lock object created before the Qaw and handed to it. Every Fire method holds it while it
	    /// waits for an event handler marshaled to the InvokeThrough control, so it is shared
	    /// between this wrapper and the Qaw.
	    /// </summary>
	    private Object syncObj;
	    /// <summary>
	    /// Runtime license key. It is filled by the string constructor argument, by the
	    /// RuntimeLicense setter, or by the cached lookup in the RuntimeLicense getter, and it is
	    /// passed to f.L on the first method call when rtk_pass is still false.
	    /// </summary>
	    private string rtk;
	    /// <summary>
	    /// Once true, public methods skip their f.L call. The constructor sets it when Qyy.H() is
	    /// true or a key is passed in; in both LicenseManager branches it stays false, so the first
	    /// public method call performs the step and sets it.
	    /// </summary>
	    private bool rtk_pass = false;
	    /// <summary>
	    /// Key object for LicenseManager.LockContext and UnlockContext. The same instance must be
	    /// used for both calls, because LicenseManager refuses to unlock with a different key; it
	    /// is static so every instance shares one key.
	    /// </summary>
	    private static readonly Object licenseManagerLock = new Object();
	    /// <summary>
	    /// License returned by LicenseManager.Validate in the non-web branch of the constructor; it
	    /// is disposed and cleared in MyDispose, and it stays null in every other branch.
	    /// </summary>
	    private License lob = null;
	    /// <summary>
	    /// Control set through InvokeThrough; when it is set and InvokeRequired is true, each Fire
	    /// method marshals its handler call onto that control's thread.
	    /// </summary>
	    private Control invoker;
	    /// <summary>
	    /// Static context object read by GetHttpContext; when it is null, GetHttpContextBase
	    /// supplies the result instead.
	    /// </summary>
	    private static Object httpCtx = null;
	    /// <summary>
	    /// Returns null, so GetHttpContext yields null whenever httpCtx is null.
	    /// </summary>
	    private static Object GetHttpContextBase() {
	        return null;
	    }
	    /// <summary>
	    /// Returns httpCtx when it is set, otherwise the base lookup. Any exception becomes null,
	    /// so the constructor's check for a web context cannot throw from here and simply falls
	    /// through to the plain LicenseManager.Validate branch.
	    /// </summary>
	    private static Object GetHttpContext() {
	        try {
	            return (httpCtx != null) ? httpCtx : GetHttpContextBase();
	        } catch {
	            return null;
	        }
	    }	
		#region Constructors
		
		/// <summary>Creates an instance of the component.</summary>
		public Samlidpserver() : this(null, null) { }
		/// <summary>
		/// Passes only a runtime key; the work is done by the two-argument constructor with no
		/// container.
		/// </summary>
		public Samlidpserver(string rtk) : this(null, rtk) { }
		/// <summary>
		/// Passes only a designer container; no key is given, so the constructor goes through the
		/// LicenseManager branches.
		/// </summary>
		public Samlidpserver(IContainer container) : this(container, null) { }
		/// <summary>
		/// Runs in three stages: optional container registration, Qaw creation with default
		/// settings, then licensing. The licensing stage runs even when the setup stage fails with
		/// a zi.
		/// </summary>
		public Samlidpserver(IContainer container, string rtk) {
			// Adding the component to its container means the container's own disposal will
			// dispose this component too.
			if (container != null) container.Add(this);
			c.L();
			try {
				// The lock object must exist before the Qaw, because the Qaw constructor receives
				// it.
				syncObj = new Object();
				obj = new Qaw(this, syncObj);
				// Each call below is the same Qaw member that the matching property setter uses,
				// given that property's DefaultValue. For example, Jb is the AllowIDPSSO setter
				// call and gets false, and f with a string is the ArtifactResolutionService
				// setter. The values must stay equal to the attributes, because the designer does
				// not serialize a property whose value equals its DefaultValue, so a mismatch
				// would leave a form with an unsaved setting.
				obj.Jb(false);
				obj.f("/idp/ArtifactResolutionService");
				obj.JS("/idp/AttributeQueryService");
				obj.JQ("");
				// Jd is the call the ClientAuth setter makes, whose DefaultValue is ccatNoAuth;
				// the setter passes (int)value, so this 0 is the integer form that setter would
				// send.
				obj.Jd(0);
				obj.Jx(false);
				// The FIPSMode setter calls this bool overload; the parameterless obj.d() is its
				// getter, and obj.d with a QnT is the SigningChain setter, so the argument type
				// picks the member.
				obj.d(false);
				// Host starts empty.
				obj.J("");
				obj.Jy("/idpsso");
				obj.Jg("");
				// LoginAttemptsLimit default of 3, matching its DefaultValue attribute.
				obj.Jv(3);
				obj.K("/idp/metadata");
				obj.C(false);
				// Port 80, matching its DefaultValue. obj.b is overloaded: an int alone is the
				// Port setter, (int, string, string) is AddIdPSSOLink and (string, string) is
				// SetProviderProperty, so changing the argument types here would call a different
				// member.
				obj.b(80);
				// Jr is the PreferredSingleLogoutResponseBinding setter; the property's
				// DefaultValue is csbtRedirect and the setter passes (int)value.
				obj.Jr(3);
				// JL is the PreferredSingleSignOnResponseBinding setter; the property's
				// DefaultValue is csbtPOST and the setter passes (int)value.
				obj.JL(4);
				// The three signature settings (canonicalization, digest and method) all start
				// empty, matching their DefaultValue attributes.
				obj.JI("");
				obj.Jp("");
				obj.JM("");
				// SignAssertions, SignMetadata and SignResponse all start false.
				obj.JA(false);
				obj.U(false);
				obj.JJ(false);
				// O with one string is the SingleLogoutService setter; O with two strings is
				// AddUser.
				obj.O("/idp/SingleLogoutService");
				// The same binding list string is used for single logout here and for single
				// sign-on two lines below; each matches its property's DefaultValue.
				obj.Jw("+Artifact,+POST,+Redirect");
				obj.n("/idp/SingleSignOnService");
				obj.JC("+Artifact,+POST,+Redirect");
				// URL starts empty. x with a string is the URL setter, while the parameterless x()
				// is the ServerCertificates getter. ErrorOrigin and ErrorSeverity are not set in
				// this block.
				obj.x("");
			} catch (zi) {
			}
			
			// When Qyy.H() is true no key or LicenseManager check is used, and rtk_pass is set so
			// public methods skip their f.L step.
			if (Qyy.H()) {
			rtk_pass = true;
			} else { 
				// An explicit key is stored, passed to f.L and c.A, and rtk_pass is set, so later
				// method calls do not repeat f.L.
				if (rtk != null) {
					this.rtk = rtk;
					f.L(803, typeof(Samlidpserver), rtk);
					rtk_pass = true;
					c.A(rtk);
				} else {
					// Web-context branch: taken only when GetHttpContext returns non-null and
					// LicenseManager reports runtime, not design-time, usage.
					if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
						// Passed by ref to Monitor.Enter so the outer finally exits the monitor
						// only if it was really acquired.
						bool acquiredMonitor = false;
						try {
							// Locking on typeof(LicenseManager) serializes the swap of the
							// process-wide CurrentContext below with any other code that takes the
							// same lock.
							Monitor.Enter(typeof(LicenseManager), ref acquiredMonitor);
							// Saved so the finally block can put the caller's context back
							// whatever happens during validation.
							LicenseContext currentContext = LicenseManager.CurrentContext;
							try {
								// Installs a new sbx220w.O instance as the current license
								// context, then locks the context with licenseManagerLock so it
								// cannot be replaced while Validate runs.
								LicenseManager.CurrentContext = new sbx220w.O();
								LicenseManager.LockContext(licenseManagerLock);	
								// The returned License is not kept and any exception is swallowed,
								// so in this branch a failed validation does not stop
								// construction; lob stays null and rtk_pass stays false.
								LicenseManager.Validate(typeof(Samlidpserver), this);
							} catch (Exception) {}
							finally {
								// Unlocking comes before restoring, because LicenseManager does
								// not allow CurrentContext to be set while the context is locked.
								LicenseManager.UnlockContext(licenseManagerLock);
								LicenseManager.CurrentContext = currentContext;
							}
						} finally {
							// Exits only when acquiredMonitor is true, pairing with the ref-based
							// Enter above.
							if (acquiredMonitor) Monitor.Exit(typeof(LicenseManager));
						}
					} else {
						// Designer use and non-web runtime use: Validate throws a LicenseException
						// when no valid license is found, so construction fails; a returned
						// License is kept in lob to be disposed later.
						lob = LicenseManager.Validate(typeof(Samlidpserver), this);
					}
				}
			}
		}
		
		#endregion
		
		/// <summary>
		/// Releases resources in a fixed order: the license first, then the Qaw. lob is cleared
		/// after disposal so a second call skips it, and obj is null-checked because the
		/// constructor can leave it unset.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		
		#region Properties

		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLIdPServer")]
        [DefaultValue("")]
        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
		    // A non-empty stored key is returned at once; otherwise the getter tries a cached
		    // lookup and keeps the result in rtk, so later reads take the fast path.
		    get { 
				if ((rtk != null) && (rtk.Length > 0)) return rtk; else {
				// try to get a cached version of the key		    
			        try {
			            int _ = 0;
			            // The ref argument is required by f.S but not used afterwards. Exceptions
			            // are ignored so that reading this property never fails because of the
			            // lookup.
			            rtk = f.S(803, typeof(Samlidpserver), ref _);
			        } catch (Exception) {}
				if (!string.IsNullOrEmpty(rtk)) {
					// Only a non-empty key is passed on to c.A.
					c.A(rtk);
				}
				// A null key is reported as an empty string, so the getter never returns null.
				return rtk == null ? "" : rtk;
		    	}    
			}    
		    set { 
    			// The value "-" clears the key and passes an empty string to c.A. Example: after
    			// setting "-", the next read finds rtk null and goes back to the cached lookup in
    			// the getter.
    			if (value == "-") {
    				rtk = null;
    				c.A("");
    			} else {
    				// Null or empty values are ignored and the previous key is kept; any other
    				// value replaces the key and is passed to c.A.
    				if ((value != null) && (value.Length > 0)) {
    				rtk = value;
					c.A(rtk);
    				}
    			}
		    }
		}
		
	        /// <summary>
	        /// base.Dispose runs in finally, so Component's own disposal (leaving its site or
	        /// container and raising Disposed) still happens if MyDispose throws.
	        /// </summary>
	        protected override void Dispose(bool disposing) {
	            try {
	                MyDispose();
	            } finally {
	                base.Dispose(disposing);
	            }
	        }
	
		/// <summary>Information about the component. Click to visit the product web page.</summary>
        [ParenthesizePropertyName(true)]
        [DefaultValue("SecureBlackbox 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutSamlidpserverTypeEditor), typeof(UITypeEditor))]
		public string About { get {
			// Returns a fixed build string. The empty setter exists so the designer can show the
			// property, and any assigned value is discarded.
			return "SecureBlackbox 2022 [Build 8874]";
		} set {} }

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue((string)null)]
		[Browsable(true)]
		public Control InvokeThrough {
			// The control used by every Fire method to decide whether to marshal handler calls;
			// null means handlers run on the calling thread.
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot {
			// Reads through the zp view of obj and writes through obj.a. The syncObj field that
			// the Fire methods lock is set only in the constructor and is not replaced by this
			// setter.
			get { return ((zp)obj).O(); }
			set { obj.a(value); }
		}
		
		#endregion
		
		#region Events

		/// <summary>
		/// Each event below follows the same pattern: a delegate type, a public event, and a public
		/// Fire method that the EditorBrowsable attribute hides from IntelliSense.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, SamlidpserverSupercoreInterceptEventArgs e);
		/// <summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			// With no subscriber the method returns before building arguments, so obj.IP() is not
			// read and nothing is reported.
			if (OnSupercoreIntercept == null) return;
	        // The charset from obj.IP() is set on every event-args object before its payload
	        // fields.
	        SamlidpserverSupercoreInterceptEventArgs arg21 = new SamlidpserverSupercoreInterceptEventArgs();
	        arg21.Charset = obj.IP();
	        arg21._opId = opId;
	        arg21._id = id;
	        arg21._obj = sbbObj;
	        try {
  	            // A handler is marshaled only when a control is set and the caller is not on that
  	            // control's thread; otherwise it runs synchronously on the current thread.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    // syncObj stays locked until the marshaled handler finishes, so code locking
                    // the same object waits for the handler. The loop below spins until
                    // IsCompleted, calling zz.H with syncObj and 10 on each pass.
                    lock (syncObj) {
                        // BeginInvoke queues the handler on the control's thread and passes this
                        // component and the args as the two delegate parameters.
                        IAsyncResult resultarg21 = invoker.BeginInvoke(OnSupercoreIntercept, new Object[] { this, arg21 });
                        while (!resultarg21.IsCompleted) zz.H(syncObj, 10);
                        // EndInvoke is called only after completion, which ends the asynchronous
                        // call started above.
                        invoker.EndInvoke(resultarg21);
                    }
                } else {
					// Direct call on the current thread. Any exception from it reaches the catch
					// below.
					OnSupercoreIntercept(this, arg21);
                }
	        } catch (Exception e) {
	            // A handler exception is wrapped in a zi with error code -1 and a message naming
	            // the event, keeping the original exception inside.
	            zi error21 = new zi(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
	            // OnError is raised directly on the current thread, not through FireError, so it
	            // is not marshaled through InvokeThrough and has no exception guard of its own.
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event21 = new SamlidpserverErrorEventArgs();
	                error_event21._ErrorCode = error21.p();
	                error_event21._Description = error21.W();
	                OnError(this, error_event21);
	            }
	            // The zi argument selects this overload of obj.f; the string overload is the
	            // ArtifactResolutionService setter.
	            obj.f(error21);
	        }
		}
		
		public delegate void OnAcceptHandler(object sender, SamlidpserverAcceptEventArgs e);
		/// <summary>Reports an incoming connection.</summary>
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			// Without a handler the method returns at once and accept[0] keeps the caller's value.
			if (OnAccept == null) return;
	        SamlidpserverAcceptEventArgs arg0 = new SamlidpserverAcceptEventArgs();
	        arg0.Charset = obj.IP();
	        arg0._RemoteAddress = remoteAddress;
	        arg0._RemotePort = remotePort;
	        // accept is a one-element in/out array: only index 0 is read here and written back at
	        // the end.
	        arg0._Accept = accept[0];
	        try {
	            // Marshaled the same way as FireSupercoreIntercept: through the control when
	            // InvokeRequired, otherwise directly.
	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result0 = invoker.BeginInvoke(OnAccept, new Object[] { this, arg0 });
                        while (!result0.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result0);
                    }
                } else {
					OnAccept(this, arg0);
                }
	        } catch (Exception e) {
	            // Error handling matches the other events: wrap with code -1, raise OnError if
	            // subscribed, then pass the zi to obj.f.
	            zi error0 = new zi(e, -1, "An unhandled error occurred in the Accept event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event0 = new SamlidpserverErrorEventArgs();
	                error_event0._ErrorCode = error0.p();
	                error_event0._Description = error0.W();
	                OnError(this, error_event0);
	            }
	            obj.f(error0);
	        }
	        // Copied back after the try/catch, so a handler that changes Accept and then throws
	        // still has its change returned. Example: accept[0] true on entry, handler sets Accept
	        // to false, caller reads false.
	        accept[0] = arg0._Accept;
		}
		
		public delegate void OnAssertionCreatedHandler(object sender, SamlidpserverAssertionCreatedEventArgs e);
		/// <summary>Notifies the application about the creation of a new assertion.</summary>
		[Description("Notifies the application about the creation of a new assertion.")]
		public event OnAssertionCreatedHandler OnAssertionCreated;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAssertionCreated(long connectionID, int assertionOrigin, string assertionType, string[] content) {
			// No handler means content[0] is left exactly as passed in.
			if (OnAssertionCreated == null) return;
	        SamlidpserverAssertionCreatedEventArgs arg1 = new SamlidpserverAssertionCreatedEventArgs();
	        arg1.Charset = obj.IP();
	        arg1._ConnectionID = connectionID;
	        arg1._AssertionOrigin = assertionOrigin;
	        arg1._AssertionType = assertionType;
	        // The assertion content travels in element 0 of a one-element array, so a handler can
	        // replace it and the caller sees the new text.
	        arg1._Content = content[0];
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result1 = invoker.BeginInvoke(OnAssertionCreated, new Object[] { this, arg1 });
                        while (!result1.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result1);
                    }
                } else {
					OnAssertionCreated(this, arg1);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1, are reported to OnError, and are
	            // passed to obj.f.
	            zi error1 = new zi(e, -1, "An unhandled error occurred in the AssertionCreated event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event1 = new SamlidpserverErrorEventArgs();
	                error_event1._ErrorCode = error1.p();
	                error_event1._Description = error1.W();
	                OnError(this, error_event1);
	            }
	            obj.f(error1);
	        }
	        // Whatever Content holds after the handler, even an unchanged value, overwrites
	        // content[0].
	        content[0] = arg1._Content;
		}
		
		public delegate void OnAssertionReceivedHandler(object sender, SamlidpserverAssertionReceivedEventArgs e);
		/// <summary>Notifies the application about the receipt of an assertion.</summary>
		[Description("Notifies the application about the receipt of an assertion.")]
		public event OnAssertionReceivedHandler OnAssertionReceived;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAssertionReceived(long connectionID, int assertionOrigin, string[] content) {
			// No handler means the received content is left unchanged.
			if (OnAssertionReceived == null) return;
	        SamlidpserverAssertionReceivedEventArgs arg2 = new SamlidpserverAssertionReceivedEventArgs();
	        arg2.Charset = obj.IP();
	        arg2._ConnectionID = connectionID;
	        arg2._AssertionOrigin = assertionOrigin;
	        // Only element 0 of content is used, both on the way in and on the way back.
	        arg2._Content = content[0];
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result2 = invoker.BeginInvoke(OnAssertionReceived, new Object[] { this, arg2 });
                        while (!result2.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result2);
                    }
                } else {
					OnAssertionReceived(this, arg2);
                }
	        } catch (Exception e) {
	            // Handler failures are reported in the same way as the other events.
	            zi error2 = new zi(e, -1, "An unhandled error occurred in the AssertionReceived event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event2 = new SamlidpserverErrorEventArgs();
	                error_event2._ErrorCode = error2.p();
	                error_event2._Description = error2.W();
	                OnError(this, error_event2);
	            }
	            obj.f(error2);
	        }
	        // Copied back even when the handler threw, giving its last assigned Content.
	        content[0] = arg2._Content;
		}
		
		public delegate void OnConnectHandler(object sender, SamlidpserverConnectEventArgs e);
		/// <summary>Reports an accepted connection.</summary>
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionId, string remoteAddress, int remotePort) {
			// A notification-only event: nothing is returned to the caller, so the method ends
			// once the handler returns or fails.
			if (OnConnect == null) return;
	        SamlidpserverConnectEventArgs arg3 = new SamlidpserverConnectEventArgs();
	        arg3.Charset = obj.IP();
	        // The connection id from this event is the same value the later events take as
	        // connectionID.
	        arg3._ConnectionId = connectionId;
	        arg3._RemoteAddress = remoteAddress;
	        arg3._RemotePort = remotePort;
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result3 = invoker.BeginInvoke(OnConnect, new Object[] { this, arg3 });
                        while (!result3.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result3);
                    }
                } else {
					OnConnect(this, arg3);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error3 = new zi(e, -1, "An unhandled error occurred in the Connect event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event3 = new SamlidpserverErrorEventArgs();
	                error_event3._ErrorCode = error3.p();
	                error_event3._Description = error3.W();
	                OnError(this, error_event3);
	            }
	            obj.f(error3);
	        }
		}
		
		public delegate void OnDisconnectHandler(object sender, SamlidpserverDisconnectEventArgs e);
		/// <summary>Fires to report a disconnected client.</summary>
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			// A notification-only event carrying just the connection id; nothing is returned.
			if (OnDisconnect == null) return;
	        SamlidpserverDisconnectEventArgs arg4 = new SamlidpserverDisconnectEventArgs();
	        arg4.Charset = obj.IP();
	        arg4._ConnectionID = connectionID;
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result4 = invoker.BeginInvoke(OnDisconnect, new Object[] { this, arg4 });
                        while (!result4.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result4);
                    }
                } else {
					OnDisconnect(this, arg4);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error4 = new zi(e, -1, "An unhandled error occurred in the Disconnect event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event4 = new SamlidpserverErrorEventArgs();
	                error_event4._ErrorCode = error4.p();
	                error_event4._Description = error4.W();
	                OnError(this, error_event4);
	            }
	            obj.f(error4);
	        }
		}
		
		public delegate void OnErrorHandler(object sender, SamlidpserverErrorEventArgs e);
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Also used as the error sink of every other Fire method, which raise OnError directly
			// rather than through this method.
			if (OnError == null) return;
	        SamlidpserverErrorEventArgs arg5 = new SamlidpserverErrorEventArgs();
	        arg5.Charset = obj.IP();
	        arg5._ErrorCode = errorCode;
	        arg5._Description = description;
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result5 = invoker.BeginInvoke(OnError, new Object[] { this, arg5 });
                        while (!result5.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result5);
                    }
                } else {
					OnError(this, arg5);
                }
	        } catch (Exception e) {
	            // OnError is not raised again here, so a throwing Error handler is not called back
	            // with its own failure; the zi goes only to obj.f.
	            zi error5 = new zi(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
	            obj.f(error5);
	        }
		}
		
		public delegate void OnExternalSignHandler(object sender, SamlidpserverExternalSignEventArgs e);
		/// <summary>Handles remote or external signing initiated by the server protocol.</summary>
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			// No handler means signedData[0] keeps the value the caller passed in.
			if (OnExternalSign == null) return;
	        SamlidpserverExternalSignEventArgs arg6 = new SamlidpserverExternalSignEventArgs();
	        arg6.Charset = obj.IP();
	        arg6._ConnectionID = connectionID;
	        arg6._OperationId = operationId;
	        arg6._HashAlgorithm = hashAlgorithm;
	        arg6._Pars = pars;
	        arg6._Data = data;
	        // signedData is a one-element in/out array: the handler sees its current value in
	        // SignedData and can replace it.
	        arg6._SignedData = signedData[0];
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result6 = invoker.BeginInvoke(OnExternalSign, new Object[] { this, arg6 });
                        while (!result6.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result6);
                    }
                } else {
					OnExternalSign(this, arg6);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error6 = new zi(e, -1, "An unhandled error occurred in the ExternalSign event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event6 = new SamlidpserverErrorEventArgs();
	                error_event6._ErrorCode = error6.p();
	                error_event6._Description = error6.W();
	                OnError(this, error_event6);
	            }
	            obj.f(error6);
	        }
	        // The handler's SignedData is written back even after an exception, so the caller
	        // receives whatever was last assigned.
	        signedData[0] = arg6._SignedData;
		}
		
		public delegate void OnMetadataRequestHandler(object sender, SamlidpserverMetadataRequestEventArgs e);
		/// <summary>Notifies the application about the metadata request.</summary>
		[Description("Notifies the application about the metadata request.")]
		public event OnMetadataRequestHandler OnMetadataRequest;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMetadataRequest(long connectionID, string[] metadata) {
			// No handler means metadata[0] is returned unchanged.
			if (OnMetadataRequest == null) return;
	        SamlidpserverMetadataRequestEventArgs arg7 = new SamlidpserverMetadataRequestEventArgs();
	        arg7.Charset = obj.IP();
	        arg7._ConnectionID = connectionID;
	        // The metadata text passes through element 0 so a handler can change it before it is
	        // returned.
	        arg7._Metadata = metadata[0];
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result7 = invoker.BeginInvoke(OnMetadataRequest, new Object[] { this, arg7 });
                        while (!result7.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result7);
                    }
                } else {
					OnMetadataRequest(this, arg7);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error7 = new zi(e, -1, "An unhandled error occurred in the MetadataRequest event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event7 = new SamlidpserverErrorEventArgs();
	                error_event7._ErrorCode = error7.p();
	                error_event7._Description = error7.W();
	                OnError(this, error_event7);
	            }
	            obj.f(error7);
	        }
	        // The copy back happens on both the success and the failure path.
	        metadata[0] = arg7._Metadata;
		}
		
		public delegate void OnNotificationHandler(object sender, SamlidpserverNotificationEventArgs e);
		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			// A notification-only event; the event id and parameter are passed through unchanged
			// and nothing is returned.
			if (OnNotification == null) return;
	        SamlidpserverNotificationEventArgs arg8 = new SamlidpserverNotificationEventArgs();
	        arg8.Charset = obj.IP();
	        arg8._EventID = eventID;
	        arg8._EventParam = eventParam;
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result8 = invoker.BeginInvoke(OnNotification, new Object[] { this, arg8 });
                        while (!result8.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result8);
                    }
                } else {
					OnNotification(this, arg8);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error8 = new zi(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event8 = new SamlidpserverErrorEventArgs();
	                error_event8._ErrorCode = error8.p();
	                error_event8._Description = error8.W();
	                OnError(this, error_event8);
	            }
	            obj.f(error8);
	        }
		}
		
		public delegate void OnSessionClosedHandler(object sender, SamlidpserverSessionClosedEventArgs e);
		/// <summary>This event is fired when the IdP server has closed a session.</summary>
		[Description("This event is fired when the IdP server has closed a session.")]
		public event OnSessionClosedHandler OnSessionClosed;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionClosed(long connectionID) {
			// A notification-only event keyed by connection id; nothing is returned.
			if (OnSessionClosed == null) return;
	        SamlidpserverSessionClosedEventArgs arg9 = new SamlidpserverSessionClosedEventArgs();
	        arg9.Charset = obj.IP();
	        arg9._ConnectionID = connectionID;
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result9 = invoker.BeginInvoke(OnSessionClosed, new Object[] { this, arg9 });
                        while (!result9.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result9);
                    }
                } else {
					OnSessionClosed(this, arg9);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error9 = new zi(e, -1, "An unhandled error occurred in the SessionClosed event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event9 = new SamlidpserverErrorEventArgs();
	                error_event9._ErrorCode = error9.p();
	                error_event9._Description = error9.W();
	                OnError(this, error_event9);
	            }
	            obj.f(error9);
	        }
		}
		
		public delegate void OnSessionEstablishedHandler(object sender, SamlidpserverSessionEstablishedEventArgs e);
		/// <summary>This event is fired when a new session has been established.</summary>
		[Description("This event is fired when a new session has been established.")]
		public event OnSessionEstablishedHandler OnSessionEstablished;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionEstablished(long connectionID, string username) {
			// A notification-only event carrying the connection id and the user name; nothing is
			// returned.
			if (OnSessionEstablished == null) return;
	        SamlidpserverSessionEstablishedEventArgs arg10 = new SamlidpserverSessionEstablishedEventArgs();
	        arg10.Charset = obj.IP();
	        arg10._ConnectionID = connectionID;
	        arg10._Username = username;
	        try {
  	            // Same marshaling rule as the other Fire methods.
  	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result10 = invoker.BeginInvoke(OnSessionEstablished, new Object[] { this, arg10 });
                        while (!result10.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result10);
                    }
                } else {
					OnSessionEstablished(this, arg10);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error10 = new zi(e, -1, "An unhandled error occurred in the SessionEstablished event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event10 = new SamlidpserverErrorEventArgs();
	                error_event10._ErrorCode = error10.p();
	                error_event10._Description = error10.W();
	                OnError(this, error_event10);
	            }
	            obj.f(error10);
	        }
		}
		
		public delegate void OnVerifyCredentialsHandler(object sender, SamlidpserverVerifyCredentialsEventArgs e);
		/// <summary>Passes user credentials to the application for verification.</summary>
		[Description("Passes user credentials to the application for verification.")]
		public event OnVerifyCredentialsHandler OnVerifyCredentials;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireVerifyCredentials(long connectionID, string username, string password, string body, bool[] accept) {
			// With no handler the method returns early and accept[0] keeps its incoming value.
			if (OnVerifyCredentials == null) return;
	        SamlidpserverVerifyCredentialsEventArgs arg11 = new SamlidpserverVerifyCredentialsEventArgs();
	        arg11.Charset = obj.IP();
	        arg11._ConnectionID = connectionID;
	        arg11._Username = username;
	        // The password is handed to the handler as a plain string together with the request
	        // body.
	        arg11._Password = password;
	        arg11._Body = body;
	        // accept works as in FireAccept: element 0 is read here and written back after the
	        // handler.
	        arg11._Accept = accept[0];
	        try {
	            // Same marshaling rule as the other Fire methods.
	            if ((invoker != null) && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult result11 = invoker.BeginInvoke(OnVerifyCredentials, new Object[] { this, arg11 });
                        while (!result11.IsCompleted) zz.H(syncObj, 10);
                        invoker.EndInvoke(result11);
                    }
                } else {
					OnVerifyCredentials(this, arg11);
                }
	        } catch (Exception e) {
	            // Handler failures become a zi with code -1 and go to OnError and obj.f.
	            zi error11 = new zi(e, -1, "An unhandled error occurred in the VerifyCredentials event handler: " + e.Message);
	            if (OnError != null) {
	                SamlidpserverErrorEventArgs error_event11 = new SamlidpserverErrorEventArgs();
	                error_event11._ErrorCode = error11.p();
	                error_event11._Description = error11.W();
	                OnError(this, error_event11);
	            }
	            obj.f(error11);
	        }
	        // The handler's Accept is returned even if it threw after setting it. Example:
	        // accept[0] false on entry, handler sets true, caller reads true.
	        accept[0] = arg11._Accept;
		}
		
		#endregion
		
		#region Lists
		/// <summary>The certificate used to encrypt the assertions.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLIdPServer")]
		[Description("The certificate used to encrypt the assertions.")]
        [Browsable(false)]
        public Certificate EncryptionCertificate {
            // Each read wraps the Qnc from obj.l() in a new Certificate, so two reads give two
            // different wrapper objects; a null Qnc gives null.
            get { 
                try {
                    Qnc v = obj.l();
                    return (v != null) ? new Certificate(v) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // A null value is passed through as null; otherwise the unwrapped certificate is
            // handed to obj.M.
            set { 
                try  {
                    obj.M((value != null) ? value.Unwrap() : null);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Designer hook: the certificate is serialized only when one is set. It calls the getter,
        /// so a zi from Qaw surfaces here as the component-specific exception.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeEncryptionCertificate() {
            return (EncryptionCertificate != null);
        }
		/// <summary>Provides access to external signing and DC parameters.</summary>
		[Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Provides access to external signing and DC parameters.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public ExternalCrypto ExternalCrypto {
            // Read-only; each read wraps the QOQ from obj.NZ() in a new ExternalCrypto, and the
            // caller changes settings through that object rather than replacing it.
            get { 
                try {
                    QOQ v = obj.NZ();
                    return (v != null) ? new ExternalCrypto(v) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Always false, so the designer never writes this read-only settings object out as a
        /// whole.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }
		/// <summary>Specifies the metadata signing certificate.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLIdPServer")]
		[Description("Specifies the metadata signing certificate.")]
        [Browsable(false)]
        public Certificate MetaSigningCertificate {
            // Same wrapping as EncryptionCertificate: a new Certificate around the Qnc on each
            // read, or null.
            get { 
                try {
                    Qnc v = obj.Q();
                    return (v != null) ? new Certificate(v) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // Null clears the value; otherwise the unwrapped certificate is passed to obj.g.
            set { 
                try  {
                    obj.g((value != null) ? value.Unwrap() : null);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Serialized by the designer only when a metadata signing certificate is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMetaSigningCertificate() {
            return (MetaSigningCertificate != null);
        }
		/// <summary>The server's TLS certificates.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLIdPServer")]
		[Description("The server's TLS certificates.")]
        [Browsable(false)]
        public CertificateList ServerCertificates {
            // Each read wraps the QnT from obj.x() in a new CertificateList; unlike most
            // properties, a zi here becomes the library's general exception type rather than the
            // component-specific one.
            get { 
                try {
                    QnT v = obj.x();
                    return (v != null) ? new CertificateList(v, false, 0) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            set { 
                try  {
                    // The list's underlying object is cast to QnT; a failing cast raises an
                    // InvalidCastException, which the zi catch does not intercept.
                    obj.Q((value != null) ? (QnT)value.GetUnderlyingObject() : null);
                } catch(zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
		/// <summary>The certificate to be used by the IdP's for signing.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLIdPServer")]
		[Description("The certificate to be used by the IdP's for signing.")]
        [Browsable(false)]
        public Certificate SigningCertificate {
            // A new Certificate is created around the Qnc from obj.V() on each read, or null is
            // returned.
            get { 
                try {
                    Qnc v = obj.V();
                    return (v != null) ? new Certificate(v) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // Null clears the signing certificate; otherwise the unwrapped certificate goes to
            // obj.p.
            set { 
                try  {
                    obj.p((value != null) ? value.Unwrap() : null);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Serialized by the designer only when a signing certificate is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {
            return (SigningCertificate != null);
        }
		/// <summary>The signing certificate chain.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLIdPServer")]
		[Description("The signing certificate chain.")]
        [Browsable(false)]
        public CertificateList SigningChain {
            // Wraps the QnT from obj.Y() in a new CertificateList; failures become the general
            // exception type, as for ServerCertificates.
            get { 
                try {
                    QnT v = obj.Y();
                    return (v != null) ? new CertificateList(v, false, 0) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            // The underlying object must be a QnT; this setter uses the obj.d overload that takes
            // a QnT.
            set { 
                try  {
                    obj.d((value != null) ? (QnT)value.GetUnderlyingObject() : null);
                } catch(zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
		/// <summary>Manages network connection settings.</summary>
		[Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Manages network connection settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public SocketSettings SocketSettings {
            // Read-only; each read wraps the Db from obj.NB() in a new SocketSettings.
            get { 
                try {
                    Db v = obj.NB();
                    return (v != null) ? new SocketSettings(v) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Always false, so the designer does not serialize the socket settings object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }
		/// <summary>Manages TLS layer settings.</summary>
		[Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Manages TLS layer settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public TLSSettings TLSSettings {
            // Read-only; each read wraps the zQ from obj.NQ() in a new TLSSettings.
            get { 
                try {
                    zQ v = obj.NQ();
                    return (v != null) ? new TLSSettings(v) : null;
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Always false, so the designer does not serialize the TLS settings object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }
		/// <summary>Tells whether the server is active and ready to process requests.</summary>
        [Browsable(false)]
        [Category("SAMLIdPServer")]
		[Description("Tells whether the server is active and ready to process requests.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [DefaultValue(false)]
        public bool Active {
            // Read-only state from obj.H(); it is hidden from the designer and never serialized.
            get { 
                try {
                    return obj.H();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies if IdP-initiated Single Sign-On (SSO) is allowed.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies if IdP-initiated Single Sign-On (SSO) is allowed.")]
        [DefaultValue(false)]
        public bool AllowIDPSSO {
            // Read through obj.Ne() and written through obj.Jb, the call the constructor uses to
            // set the default false.
            get { 
                try {
                    return obj.Ne();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.Jb(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The location of the artifact resolution service.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The location of the artifact resolution service.")]
        [DefaultValue("/idp/ArtifactResolutionService")]
        public string ArtifactResolutionService {
            // obj.NH() reads the value; the setter uses the string overload of obj.f.
            get { 
                try {
                    return obj.NH();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.f(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The location of the AttributeQuery service.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The location of the AttributeQuery service.")]
        [DefaultValue("/idp/AttributeQueryService")]
        public string AttributeQueryService {
            // Read through obj.NS() and written through obj.JS, which the constructor also uses
            // for the default path.
            get { 
                try {
                    return obj.NS();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.JS(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Defines the default authentication template (login page).</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Defines the default authentication template (login page).")]
        [DefaultValue("")]
        public string AuthFormTemplate {
            // Empty by default; read through obj.NP() and written through obj.JQ.
            get { 
                try {
                    return obj.NP();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.JQ(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Enables or disables certificate-based client authentication.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Enables or disables certificate-based client authentication.")]
        [DefaultValue(SamlidpserverClientAuths.ccatNoAuth)]
        public SamlidpserverClientAuths ClientAuth {
            // The integer from obj.Nk() is cast to the enum, and C# allows a cast of a number with
            // no named member, so callers can receive an unnamed value.
            get { 
                try {
                    return (SamlidpserverClientAuths) obj.Nk();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // The enum is sent as its integer value through obj.Jd.
            set { 
                try  {
                    obj.Jd((int) value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies whether to encrypt assertions included into the IdP response.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies whether to encrypt assertions included into the IdP response.")]
        [DefaultValue(false)]
        public bool EncryptAssertions {
            get { 
                try {
                    return obj.NF();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.Jx(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Indicates the endpoint where the error originates from.</summary>
        [Browsable(false)]
        [Category("SAMLIdPServer")]
		[Description("Indicates the endpoint where the error originates from.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(SamlidpserverErrorOrigins.eoLocal)]
        public SamlidpserverErrorOrigins ErrorOrigin {
            // Hidden from the designer and not set by the constructor; the integer from obj.Nl()
            // is cast to the enum.
            get { 
                try {
                    return (SamlidpserverErrorOrigins) obj.Nl();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // Sent as an integer through obj.Jh.
            set { 
                try  {
                    obj.Jh((int) value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The severity of the error that happened.</summary>
        [Browsable(false)]
        [Category("SAMLIdPServer")]
		[Description("The severity of the error that happened.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(SamlidpserverErrorSeverities.esWarning)]
        public SamlidpserverErrorSeverities ErrorSeverity {
            // Hidden from the designer and not set by the constructor; the integer from obj.ND()
            // is cast to the enum.
            get { 
                try {
                    return (SamlidpserverErrorSeverities) obj.ND();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // Sent as an integer through obj.Je.
            set { 
                try  {
                    obj.Je((int) value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Reserved.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Reserved.")]
        [DefaultValue(false)]
        public bool FIPSMode {
            // The parameterless obj.d() is the getter; the bool overload of obj.d is the setter.
            get { 
                try {
                    return obj.d();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.d(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies the host address of the IdP server.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies the host address of the IdP server.")]
        [DefaultValue("")]
        public string Host {
            // Read through obj.S(); empty by default.
            get { 
                try {
                    return obj.S();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.J(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies the relative URL of the IdP-initiated SSO page.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies the relative URL of the IdP-initiated SSO page.")]
        [DefaultValue("/idpsso")]
        public string IDPSSOPage {
            // Relative path of the IdP-initiated page, "/idpsso" by default, read through
            // obj.Nx().
            get { 
                try {
                    return obj.Nx();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.Jy(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The content of the IdP-initiated SSO page.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The content of the IdP-initiated SSO page.")]
        [DefaultValue("")]
        public string IDPSSOPageContent {
            // Empty by default; read through obj.NG() and written through obj.Jg.
            get { 
                try {
                    return obj.NG();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.Jg(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The maximum number of login attempts.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The maximum number of login attempts.")]
        [DefaultValue(3)]
        public int LoginAttemptsLimit {
            // Defaults to 3 through obj.Jv in the constructor; the setter passes the value on
            // without a range check here.
            get { 
                try {
                    return obj.Nc();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.Jv(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The IdP's metadata location.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The IdP's metadata location.")]
        [DefaultValue("/idp/metadata")]
        public string MetadataURL {
            // Read through obj.Z() and written through obj.K; the default is "/idp/metadata".
            get { 
                try {
                    return obj.Z();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.K(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Enables the Offline mode.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Enables the Offline mode.")]
        [DefaultValue(false)]
        public bool OfflineMode {
            // Read through obj.W() and written through obj.C; false by default.
            get { 
                try {
                    return obj.W();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.C(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The listening port number.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The listening port number.")]
        [DefaultValue(80)]
        public int Port {
            // Defaults to 80; the setter uses the int-only overload of obj.b and does no range
            // check here.
            get { 
                try {
                    return obj.M();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.b(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies the preferred single logout response binding.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies the preferred single logout response binding.")]
        [DefaultValue(SamlidpserverPreferredSingleLogoutResponseBindings.csbtRedirect)]
        public SamlidpserverPreferredSingleLogoutResponseBindings PreferredSingleLogoutResponseBinding {
            // The integer from obj.NW() is cast to the enum without validation.
            get { 
                try {
                    return (SamlidpserverPreferredSingleLogoutResponseBindings) obj.NW();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // The constructor sends 3 through this same call, matching the csbtRedirect
            // DefaultValue.
            set { 
                try  {
                    obj.Jr((int) value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies preferred SSO response binding.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies preferred SSO response binding.")]
        [DefaultValue(SamlidpserverPreferredSingleSignOnResponseBindings.csbtPOST)]
        public SamlidpserverPreferredSingleSignOnResponseBindings PreferredSingleSignOnResponseBinding {
            // The integer from obj.NM() is cast to the enum without validation.
            get { 
                try {
                    return (SamlidpserverPreferredSingleSignOnResponseBindings) obj.NM();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            // The constructor sends 4 through this same call, matching the csbtPOST DefaultValue.
            set { 
                try  {
                    obj.JL((int) value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The canonicalization method to use in the signature.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The canonicalization method to use in the signature.")]
        [DefaultValue("")]
        public string SigCanonicalizationMethod {
            // Empty by default; read through obj.Nj() and written through obj.JI.
            get { 
                try {
                    return obj.Nj();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.JI(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The digest method to use.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The digest method to use.")]
        [DefaultValue("")]
        public string SigDigestMethod {
            // Empty by default; read through obj.NY() and written through obj.Jp.
            get { 
                try {
                    return obj.NY();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.Jp(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The signature method to use.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The signature method to use.")]
        [DefaultValue("")]
        public string SigMethod {
            // Empty by default; read through obj.NV() and written through obj.JM.
            get { 
                try {
                    return obj.NV();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.JM(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies whether the assertions included in IdP responses should be signed.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies whether the assertions included in IdP responses should be signed.")]
        [DefaultValue(false)]
        public bool SignAssertions {
            // False by default; read through obj.Nr() and written through obj.JA.
            get { 
                try {
                    return obj.Nr();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.JA(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies whether the IdP's metadata should be signed.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies whether the IdP's metadata should be signed.")]
        [DefaultValue(false)]
        public bool SignMetadata {
            // False by default; read through obj.NO(). The setter uses obj.U with a bool, while
            // the parameterless obj.U() is the URL getter.
            get { 
                try {
                    return obj.NO();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.U(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies whether the IdP responses should be signed.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies whether the IdP responses should be signed.")]
        [DefaultValue(false)]
        public bool SignResponse {
            // False by default; read through obj.NU() and written through obj.JJ.
            get { 
                try {
                    return obj.NU();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.JJ(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The URL of the single logout service.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The URL of the single logout service.")]
        [DefaultValue("/idp/SingleLogoutService")]
        public string SingleLogoutService {
            // The getter uses obj.NI(); the setter uses the one-string overload of obj.O.
            get { 
                try {
                    return obj.NI();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.O(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Defines single logout service bindings.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Defines single logout service bindings.")]
        [DefaultValue("+Artifact,+POST,+Redirect")]
        public string SingleLogoutServiceBindings {
            // A comma-separated list of binding names, each marked with "+", as in the default set
            // in the constructor.
            get { 
                try {
                    return obj.NT();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.Jw(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>The URL of the single logout service.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("The URL of the single logout service.")]
        [DefaultValue("/idp/SingleSignOnService")]
        public string SingleSignOnService {
            // The default path is "/idp/SingleSignOnService", set through obj.n in the
            // constructor.
            get { 
                try {
                    return obj.NN();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.n(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Defines single sign-on service bindings.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Defines single sign-on service bindings.")]
        [DefaultValue("+Artifact,+POST,+Redirect")]
        public string SingleSignOnServiceBindings {
            // Uses the same list format as SingleLogoutServiceBindings, with the same default.
            get { 
                try {
                    return obj.NA();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.JC(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		/// <summary>Specifies the base URL of this IdP server.</summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
		[Description("Specifies the base URL of this IdP server.")]
        [DefaultValue("")]
        public string URL {
            // Empty by default; the getter is the parameterless obj.U() and the setter is the
            // string overload of obj.x.
            get { 
                try {
                    return obj.U();
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
            set { 
                try  {
                    obj.x(value);
                } catch(zi _ex) {
                    throw new SecureBlackboxSamlidpserverException(_ex);
                }
            }
        }
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Every public method starts with the same guard: if rtk_pass is still false, f.L runs
		/// with the stored key and the flag is set, so the step happens at most once per instance.
		/// Afterwards a zi from Qaw becomes the component-specific exception, and other exceptions
		/// pass through unchanged.
		/// </summary>
		public int AddIdPSSOLink(int SPIndex, string URL, string relayState) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                return obj.b(SPIndex, URL, relayState);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// Forwards through the two-string overload of obj.O, the same member name the
		/// SingleLogoutService setter uses with one string.
		/// </summary>
		public void AddUser(string login, string password) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.O(login, password);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// Takes login, email and password in that order and forwards them in the same order to
		/// obj.t.
		/// </summary>
		public void AddUserWithEmail(string login, string email, string password) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.t(login, email, password);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// Forwards to obj.IO() with no arguments after the license guard.
		/// </summary>
		public void ClearUsers() {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.IO();
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The string "NodeID" is handled here with an exact, case-sensitive comparison and
		/// answered by r.A() without touching the Qaw; any other string goes to the zp view of obj.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
			if (configurationString == "NodeID") {
				return r.A();
			} else {
				try {
					return ((zp)obj).S(configurationString);
				} catch (zi _ex) {
					throw new SecureBlackboxSamlidpserverException(_ex);
				}
			}
		}
		
		
		/// <summary>
		/// Both strings are passed to obj.kA unchanged, and its string result is returned as is.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                return obj.kA(actionID, actionParams);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The name goes to obj.Jz; SetProviderProperty uses the (string, string) overload of
		/// obj.b.
		/// </summary>
		public string GetProviderProperty(string name) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                return obj.Jz(name);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// Returns the integer produced by obj.JU for the given file name.
		/// </summary>
		public int LoadSPMetadata(string fileName) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                return obj.JU(fileName);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The request bytes go to obj.AS and its byte array is returned unchanged.
		/// </summary>
		public byte[] ProcessGenericRequest(byte[] request) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                return obj.AS(request);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The index is passed to obj.JO without a range check here.
		/// </summary>
		public void RemoveIdPSSOLink(int index) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.JO(index);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The index is passed to obj.JT without a range check here.
		/// </summary>
		public void RemoveSP(int index) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.JT(index);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The login is passed to obj.Jf; AddUser and AddUserWithEmail take the same login value.
		/// </summary>
		public void RemoveUser(string login) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.Jf(login);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// SaveMetadataToStream does the same job through obj.Jn with a Stream instead of a file
		/// name.
		/// </summary>
		public void SaveMetadata(string fileName) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.JK(fileName);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The stream is passed to obj.Jn as is; this method does not open or close it.
		/// </summary>
		public void SaveMetadataToStream(Stream stream) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.Jn(stream);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// The (string, string) argument pair selects this overload of obj.b, distinct from the
		/// Port and AddIdPSSOLink overloads.
		/// </summary>
		public void SetProviderProperty(string name, string value) {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.b(name, value);
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// Goes through the license guard like every other method, then calls obj.IH(); Active
		/// reports the resulting state through obj.H().
		/// </summary>
		public void Start() {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.IH();
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		
		
		/// <summary>
		/// Calls obj.IS() after the license guard.
		/// </summary>
		public void Stop() {
			if (!rtk_pass) { f.L(803, typeof(Samlidpserver), rtk); rtk_pass = true; }
            try {
                obj.IS();
            } catch(zi _ex) {
                throw new SecureBlackboxSamlidpserverException(_ex);
            }
		}
		

		#endregion
	}
}
