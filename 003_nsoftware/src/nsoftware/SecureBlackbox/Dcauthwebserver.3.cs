/*
 * Wraps a server engine, held in obj, as a designer-friendly .NET component that runs a
 * signing-service emulator through properties, methods and events. The constructor builds the
 * engine with this component and a shared lock object, pushes the same defaults that the
 * DefaultValue attributes advertise, and then resolves licensing. Properties and methods forward
 * to the engine and rethrow its zi exceptions as SecureBlackbox exceptions. Each public Fire
 * method packs its arguments into a fresh args object, runs the subscribed handler directly or
 * marshalled through InvokeThrough, and copies handler results back through one-element arrays.
 * Dispose releases the license and then the engine.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The DC Auth Web Server service emulator.
    /// </summary>
    ///
    /// <remarks>
    /// <para> The component will mimic a remote signing service that conforms to DCAuth protocol.</para>
    /// <para> Simply call <see cref="Start"/> method of the component to have it up and running immediately.</para>
    /// </remarks>
    [LicenseProvider(typeof(DcauthwebserverExtraValues))]
    [DefaultEvent("OnWriteOption")]
    public class Dcauthwebserver : System.ComponentModel.Component, System.IDisposable,Jx, za {

        /// <summary>
        /// Engine that every property getter and setter, every public method and every args Charset
        /// value goes through. It is created in the constructor with this component and syncObj,
        /// and disposed by MyDispose.
        /// </summary>
        private JD obj;
        /// <summary>
        /// Lock object handed to the engine at construction. Fire methods hold it for the whole
        /// time they wait on a handler marshalled through InvokeThrough, so other threads firing
        /// through the invoker wait their turn.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key. It is set from the constructor argument or the RuntimeLicense setter, or
        /// filled lazily by the RuntimeLicense getter. The getter treats null and empty alike as no
        /// key.
        /// </summary>
        private string rtk;
        /// <summary>
        /// License returned by LicenseManager.Validate in the constructor's last branch. It stays
        /// null on every other branch, and MyDispose disposes and clears it.
        /// </summary>
        private System.ComponentModel.License lob;
        /// <summary>
        /// Static token for LicenseManager.LockContext and UnlockContext. Both calls must pass the
        /// same object, so one shared instance serves every Dcauthwebserver in the process.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Static and initially null. Nothing in this class assigns it. GetHttpContext prefers it
        /// over GetHttpContextBase whenever it is non-null.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Backing fields for the custom event accessors below. Each stays null while nothing is
        /// subscribed, and the matching Fire method then returns at once without building args or
        /// touching its output arrays.
        /// </summary>
        private OnSupercoreInterceptHandler onSupercoreIntercept;
        private OnAcceptHandler onAccept;
        private OnAuthAttemptHandler onAuthAttempt;
        private OnConnectHandler onConnect;
        private OnCustomParametersReceivedHandler onCustomParametersReceived;
        private OnDisconnectHandler onDisconnect;
        private OnErrorHandler onError;
        private OnExternalSignHandler onExternalSign;
        private OnKeySecretNeededHandler onKeySecretNeeded;
        private OnLogHandler onLog;
        private OnNotificationHandler onNotification;
        private OnParameterReceivedHandler onParameterReceived;
        private OnPasswordNeededHandler onPasswordNeeded;
        private OnReadOptionHandler onReadOption;
        private OnSelectCertHandler onSelectCert;
        private OnSignRequestHandler onSignRequest;
        private OnSignRequestCompletedHandler onSignRequestCompleted;
        private OnTimestampRequestHandler onTimestampRequest;
        private OnTLSCertValidateHandler onTLSCertValidate;
        private OnTLSEstablishedHandler onTLSEstablished;
        private OnTLSHandshakeHandler onTLSHandshake;
        private OnTLSPSKHandler onTLSPSK;
        private OnTLSShutdownHandler onTLSShutdown;
        private OnWriteOptionHandler onWriteOption;

        /// <summary>
        /// Returns null. GetHttpContext falls back to it when httpCtx is null.
        /// </summary>
        private static object GetHttpContextBase() {
            return null; 
        }

        /// <summary>
        /// Yields httpCtx when it is set, otherwise whatever GetHttpContextBase returns. Any
        /// exception is turned into null, so the constructor's context check cannot throw from
        /// here.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        #region Constructors and Destructors

        /// <summary>
        /// Creates a new instance of Dcauthwebserver.
        /// </summary>
        public Dcauthwebserver() : this(null, null) { }

        /// <summary>
        /// Creates a new instance of Dcauthwebserver.
        /// </summary>
        public Dcauthwebserver(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }

        /// <summary>
        /// Creates a new instance of Dcauthwebserver.
        /// </summary>
        public Dcauthwebserver(System.ComponentModel.IContainer container) : this(container, null) { }

        // flag used to store internally the fact that rtk has already been passed to framework component
        private bool rtk_pass = false;
        /// <summary>
        /// Every other constructor chains here. The order is: register with the container, call
        /// c.L, build the engine and apply defaults, then resolve licensing. Each default passed
        /// below matches the call a property setter makes and that property's DefaultValue. For
        /// example, Pm(80) is what the Port setter calls, and Port advertises 80.
        /// </summary>
        public Dcauthwebserver(System.ComponentModel.IContainer container, string rtk) {
            // Adding the component to a container lets the container dispose it along with itself.
            // A null container skips registration.
            if (container != null)
                container.Add(this);
            // Runs before the engine is created and outside the try block below. An exception here
            // therefore leaves construction before any engine or license work.
            c.L();
            // Only zi exceptions raised while building the engine or setting defaults are caught,
            // and they are ignored. Construction then still moves on to licensing.
            try {
                // Must exist before the engine, because the JD constructor receives it. Fire
                // methods later lock the same object.
                this.syncObj = new object();
                // The engine receives this component. This is the same instance passed as sender
                // to every handler in the Fire methods.
                this.obj = new JD(this, this.syncObj);
                // Same call the AllowOrigin setter makes; the AllowOrigin header starts empty.
                this.obj.Pw("");
                // Same call as the AuthBasic setter; basic authentication starts off.
                this.obj.PF(false);
                // Same call as the AuthDigest setter; digest authentication starts off.
                this.obj.Pr(false);
                // Same call as the AuthDigestExpire setter; 20 matches that property's
                // DefaultValue.
                this.obj.Pc(20);
                // Same call as the AuthRealm setter; the realm starts as "SecureBlackbox".
                this.obj.Pe("SecureBlackbox");
                // Same call as the ClientAuth setter, with the integer 0.
                this.obj.PJ(0);
                ((zp)this.obj).d(false);
                // Just before this, the d(false) call through the zp cast matches the FIPSMode
                // setter and starts that mode off. This call matches HandshakeTimeout: 20000
                // milliseconds, which is 20 seconds.
                this.obj.Py(20000);
                // Same call as the Host setter. An empty host is the starting bind address given
                // to Start.
                this.obj.Pb("");
                // Same call as the KeyId setter; the pre-shared key identifier starts empty.
                this.obj.H("");
                // Same call as the KeySecret setter; the pre-shared key starts empty.
                this.obj.l("");
                // Same call as the Port setter; the listener starts on port 80.
                this.obj.Pm(80);
                // Same call as the PortRangeFrom setter. With both range ends at 0, BoundPort's
                // remarks say no dynamic port range is in use.
                this.obj.Po(0);
                // Same call as the PortRangeTo setter; the upper end of the range is 0, like the
                // lower one.
                this.obj.Ph(0);
                // Same call as the SessionTimeout setter: 360000 milliseconds, which is 6 minutes.
                this.obj.PU(360000);
                // Same call as the SignEndpoint setter. The signing endpoint path starts as
                // "/sign".
                this.obj.Ps("/sign");
                // Same call as the StorageId setter; it starts empty.
                this.obj.p("");
                // Same call as the TimestampServer setter; no timestamping server is set at first.
                this.obj.VI("");
                // Same call as the WebsiteName setter; it starts as "SecureBlackbox".
                this.obj.Pl("SecureBlackbox");
            } catch(zi ex) { }
            // If we have the license statically set up in the framework, we do not need to use the runtime key 
            if (Qyy.H()) {
                // Marking rtk_pass here means Config, Start and the other public methods skip
                // their one-time f.L call with rtk.
                rtk_pass = true;
            } else {
                // A caller-supplied key takes priority over both LicenseManager branches. It is
                // stored, passed to f.L with the same 998 and type used by the public methods, and
                // passed to c.A. rtk_pass is then set so later methods do not call f.L again.
                if (rtk != null) {
                    this.rtk = rtk;
                    f.L(998, typeof(Dcauthwebserver), rtk);
                    rtk_pass = true;
                    c.A(rtk);
                } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {      
                    // Monitor.Enter sets this flag to show whether the lock was really taken. The
                    // finally block releases the lock only if this thread holds it.
                    bool lmfound = false;
                    System.Threading.Monitor.Enter(typeof(LicenseManager), ref lmfound); // the lock is necessary because of delicate static manipulation of globalContext going on in LockContext/UnlockContext methods
                    // Saved before it is replaced, so the finally block can restore the
                    // process-wide context even if validation throws.
                    LicenseContext savedlicctx = LicenseManager.CurrentContext;  
                    try {
                        // The static CurrentContext is swapped for the duration of Validate.
                        // LockContext then stops other code from changing it until UnlockContext
                        // runs with the same token.
                        LicenseManager.CurrentContext = new O();
                        LicenseManager.LockContext(licenseManagerLock);
                        // The returned license is discarded, and the catch below takes every
                        // exception. Failures on this path therefore never reach the caller, and
                        // lob stays null.
                        LicenseManager.Validate(typeof(Dcauthwebserver), this);
                    } catch (Exception) {
                    } finally {
                        // Unlocks with the same static token before restoring the saved context.
                        // CurrentContext cannot be assigned while the context is locked, so
                        // swapping these two steps would make the restore throw.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedlicctx;
                        if (lmfound) System.Threading.Monitor.Exit(typeof(LicenseManager));
                    }
                } else {
                    // Default path. LicenseManager.Validate throws a LicenseException when no
                    // valid license is available, which makes construction fail. Otherwise the
                    // returned license is kept in lob so MyDispose can release it.
                    lob = LicenseManager.Validate(typeof(Dcauthwebserver), this);
                }
            }
        }

        /// <summary>
        /// Releases the license first and clears lob, so a repeated call skips it. Then it disposes
        /// the engine if one was created; the engine stays null only if construction stopped before
        /// it was built.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null)
                obj.Dispose();
        }
        #endregion

        #region Runtime Licensing

        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// <para><para><i>Default value</i>: ""</para> <para>This property specifies the runtime license key to use. Set this property only if you have a runtime license. You can derive a runtime license from a development license. Simply use a development license to build your software. The runtime license is automatically exposed at design-time in the RuntimeLicense property. You can then specify this property (in code) or include it in a config file at run-time. The component will then run in runtime mode.</para></para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		[System.ComponentModel.Browsable(false)]
		[Category("DCAuthWebServer")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            // A non-empty cached key is returned at once with no further calls. Otherwise the key
            // is fetched through f.S with the shared 998 and type, and any exception there is
            // swallowed, leaving rtk as it was. A non-empty result is passed to c.A and stays
            // cached, so the next read takes the fast path. A missing key reads as "" rather than
            // null.
            get { 
				if (rtk != null && rtk.Length > 0)
					return this.rtk;
				try {
                	// Receives a code from f.S by reference. Nothing below inspects it.
                	int ecode = 0;
                	rtk = f.S(998, typeof(Dcauthwebserver), ref ecode);
				}
				catch (Exception e) { }
				if (!string.IsNullOrEmpty(rtk)) {
					c.A(rtk);
				}
				return rtk == null ? "" : rtk;
			}
            // Three cases. "-" clears the key and calls c.A with "". A non-empty string is stored
            // and passed to c.A. Null or "" changes nothing: setting "" after "abc" keeps "abc".
            // None of these cases touches rtk_pass.
            set {
				if (value == "-") {
					this.rtk = null;
					c.A("");
				} else {
                	if (value != null && value.Length > 0) {
                    	this.rtk = value;
                    	c.A(rtk);
                	}
				}
			}
        }
        #endregion

        /// <summary>
        /// MyDispose runs inside try, so base.Dispose still runs if releasing the license or the
        /// engine throws. That base call removes the component from its site's container. The
        /// disposing flag is not consulted, so the same release happens on both the explicit and
        /// the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }
        #region Events

        /// <summary>
        /// Designer-facing text. The getter always returns a fixed build string, and the setter
        /// discards its value, so assignments have no effect. The editor attribute lets the
        /// property grid open the About editor.
        /// </summary>
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
		[DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
        [Editor(typeof(AboutDcauthwebserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string About {
            get { return "SecureBlackbox 2022 [Build 8874]"; }
            set {
 }
        }


        /// <summary>
        /// The event accessors below all use a lock-free pattern instead of a field-like event, so
        /// handlers can be added or removed from any thread while the server raises events.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept {
            // The loop reads the current delegate, builds a combined one, and publishes it with
            // CompareExchange only if the field still holds what was read; otherwise it retries.
            // For example, threads A and B both read null and A publishes first. B's exchange then
            // sees the field is no longer null and fails, so B loops and combines onto A's
            // handler. Neither subscription is lost.
            add {
 OnSupercoreInterceptHandler __d, __t;
                	do { __d = this.onSupercoreIntercept;
                    __t = (OnSupercoreInterceptHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.onSupercoreIntercept, __t, __d)); 
 }
            // Same retry loop using Delegate.Remove, which drops the last matching occurrence.
            // Removing a handler that was never added leaves the field as it was. Removing the
            // only subscriber yields null, after which FireSupercoreIntercept does nothing.
            remove { 
 OnSupercoreInterceptHandler __d, __t;
                	do { __d = this.onSupercoreIntercept;
                    __t = (OnSupercoreInterceptHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.onSupercoreIntercept, __t, __d));
 }
        }



        /// <summary>
        /// Reports an incoming connection.
        /// </summary>
        /// <remarks>
        /// This event is fired right after the remote host completes TCP connection request.
        /// <para>The event supports block listing of the connection by setting <i>Accept</i> parameter to false. This way the remote peer can be immediately dropped.</para>
        /// </remarks>
        [Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept {
            // Same compare-and-swap subscription as OnSupercoreIntercept. FireAccept reads
            // onAccept and copies the handler's Accept flag back to its caller's array.
            add {
 OnAcceptHandler __d, __t;
                	do { __d = this.onAccept;
                    __t = (OnAcceptHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnAcceptHandler>(ref this.onAccept, __t, __d)); 
 }
            // Once the last handler is removed, FireAccept returns without writing accept[0], so
            // the caller's preset value decides.
            remove { 
 OnAcceptHandler __d, __t;
                	do { __d = this.onAccept;
                    __t = (OnAcceptHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnAcceptHandler>(ref this.onAccept, __t, __d));
 }
        }


        /// <summary>
        /// Fires when a connected client makes an authentication attempt.
        /// </summary>
        [Description("Fires when a connected client makes an authentication attempt.")]
        public event OnAuthAttemptHandler OnAuthAttempt {
            // Same compare-and-swap subscription. FireAuthAttempt reads onAuthAttempt and copies
            // the handler's Allow flag back to its caller.
            add {
 OnAuthAttemptHandler __d, __t;
                	do { __d = this.onAuthAttempt;
                    __t = (OnAuthAttemptHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnAuthAttemptHandler>(ref this.onAuthAttempt, __t, __d)); 
 }
            // With no handler left, FireAuthAttempt leaves allow[0] as the caller preset it.
            remove { 
 OnAuthAttemptHandler __d, __t;
                	do { __d = this.onAuthAttempt;
                    __t = (OnAuthAttemptHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnAuthAttemptHandler>(ref this.onAuthAttempt, __t, __d));
 }
        }


        /// <summary>
        /// Reports an accepted connection.
        /// </summary>
        /// <remarks>
        /// This event is fired when an accepted connection is properly established. Both plain and TLS-protected connections fire this event. For the latter type, the event is only fired after successful handshake performed on top of the plain TCP connection.
        /// </remarks>
        [Description("Reports an accepted connection.")]
        public event OnConnectHandler OnConnect {
            // Same compare-and-swap subscription. FireConnect reads onConnect and returns nothing
            // to its caller.
            add {
 OnConnectHandler __d, __t;
                	do { __d = this.onConnect;
                    __t = (OnConnectHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnConnectHandler>(ref this.onConnect, __t, __d)); 
 }
            remove { 
 OnConnectHandler __d, __t;
                	do { __d = this.onConnect;
                    __t = (OnConnectHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnConnectHandler>(ref this.onConnect, __t, __d));
 }
        }


        /// <summary>
        /// Same compare-and-swap subscription, feeding FireCustomParametersReceived. That method
        /// passes each connection's custom parameter string to handlers and copies nothing back.
        /// </summary>
        [Description("Passes custom request parameters to the application.")]
        public event OnCustomParametersReceivedHandler OnCustomParametersReceived {
            // The accessor pair follows the shared retry loop. A handler added on one thread while
            // another fires may or may not see that one event, depending on which delegate value
            // the Fire method read.
            add {
 OnCustomParametersReceivedHandler __d, __t;
                	do { __d = this.onCustomParametersReceived;
                    __t = (OnCustomParametersReceivedHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnCustomParametersReceivedHandler>(ref this.onCustomParametersReceived, __t, __d)); 
 }
            remove { 
 OnCustomParametersReceivedHandler __d, __t;
                	do { __d = this.onCustomParametersReceived;
                    __t = (OnCustomParametersReceivedHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnCustomParametersReceivedHandler>(ref this.onCustomParametersReceived, __t, __d));
 }
        }


        /// <summary>
        /// Fires to report a disconnected client.
        /// </summary>
        /// <remarks>
        /// This event is fired in a variety of cases when an existing connection is closed.
        /// </remarks>
        [Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect {
            // Same compare-and-swap subscription. FireDisconnect reads onDisconnect and reports
            // only the connection ID.
            add {
 OnDisconnectHandler __d, __t;
                	do { __d = this.onDisconnect;
                    __t = (OnDisconnectHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnDisconnectHandler>(ref this.onDisconnect, __t, __d)); 
 }
            remove { 
 OnDisconnectHandler __d, __t;
                	do { __d = this.onDisconnect;
                    __t = (OnDisconnectHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnDisconnectHandler>(ref this.onDisconnect, __t, __d));
 }
        }


        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        /// <remarks>
        /// The event is fired in case of exceptional conditions on any working stage. Application should check the value of the <i>ErrorCode</i> and <i>Description</i> parameters and branch accordingly.
        /// </remarks>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError {
            // Same compare-and-swap subscription. Besides FireError, every other Fire method reads
            // onError in its catch block to report a handler that threw.
            add {
 OnErrorHandler __d, __t;
                	do { __d = this.onError;
                    __t = (OnErrorHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.onError, __t, __d)); 
 }
            // Removing all OnError handlers does not silence handler failures completely: the Fire
            // methods still pass the wrapped exception to obj.f.
            remove { 
 OnErrorHandler __d, __t;
                	do { __d = this.onError;
                    __t = (OnErrorHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.onError, __t, __d));
 }
        }


        /// <summary>
        /// Handles remote or external signing initiated by the server protocol.
        /// </summary>
        /// <remarks>
        /// The operation is identified by the <i>OperationId</i> parameter; its hash algorithm, parameters and data are passed in <i>HashAlgorithm</i>, <i>Pars</i> and <i>Data</i>. The application returns the operation result in the <i>SignedData</i> parameter.
        /// </remarks>
        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign {
            // Same compare-and-swap subscription. FireExternalSign reads onExternalSign and copies
            // the handler's SignedData back into its caller's array.
            add {
 OnExternalSignHandler __d, __t;
                	do { __d = this.onExternalSign;
                    __t = (OnExternalSignHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnExternalSignHandler>(ref this.onExternalSign, __t, __d)); 
 }
            remove { 
 OnExternalSignHandler __d, __t;
                	do { __d = this.onExternalSign;
                    __t = (OnExternalSignHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnExternalSignHandler>(ref this.onExternalSign, __t, __d));
 }
        }


        /// <summary>
        /// Requests the key secret from the application.
        /// </summary>
        [Description("Requests the key secret from the application.")]
        public event OnKeySecretNeededHandler OnKeySecretNeeded {
            // Same compare-and-swap subscription. FireKeySecretNeeded copies the KeySecret a
            // handler supplies back to its caller.
            add {
 OnKeySecretNeededHandler __d, __t;
                	do { __d = this.onKeySecretNeeded;
                    __t = (OnKeySecretNeededHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnKeySecretNeededHandler>(ref this.onKeySecretNeeded, __t, __d)); 
 }
            remove { 
 OnKeySecretNeededHandler __d, __t;
                	do { __d = this.onKeySecretNeeded;
                    __t = (OnKeySecretNeededHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnKeySecretNeededHandler>(ref this.onKeySecretNeeded, __t, __d));
 }
        }


        /// <summary>
        /// Reports a single log line.
        /// </summary>
        /// <remarks>
        /// This event is fired when logging is enabled and a single information line is ready to be reported.
        /// </remarks>
        [Description("Reports a single log line.")]
        public event OnLogHandler OnLog {
            // Same compare-and-swap subscription. FireLog reads onLog once per log line, building
            // a new args object for every line.
            add {
 OnLogHandler __d, __t;
                	do { __d = this.onLog;
                    __t = (OnLogHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnLogHandler>(ref this.onLog, __t, __d)); 
 }
            remove { 
 OnLogHandler __d, __t;
                	do { __d = this.onLog;
                    __t = (OnLogHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnLogHandler>(ref this.onLog, __t, __d));
 }
        }


        /// <summary>
        /// This event notifies the application about an underlying control flow event.
        /// </summary>
        /// <remarks>
        /// This event is fired when some event happens inside the SBB or underlying mechanisms of the component. The description of the event can be found in the <i>EventID</i> and <i>EventParam</i> arguments.
        /// </remarks>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification {
            // Same compare-and-swap subscription. FireNotification passes an event ID and
            // parameter string and copies nothing back.
            add {
 OnNotificationHandler __d, __t;
                	do { __d = this.onNotification;
                    __t = (OnNotificationHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref this.onNotification, __t, __d)); 
 }
            remove { 
 OnNotificationHandler __d, __t;
                	do { __d = this.onNotification;
                    __t = (OnNotificationHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref this.onNotification, __t, __d));
 }
        }


        /// <summary>
        /// Same subscription pattern, feeding FireParameterReceived. Each standard parameter
        /// arrives there as a name and value pair for a connection.
        /// </summary>
        [Description("Passes a standard request parameter to the user code.")]
        public event OnParameterReceivedHandler OnParameterReceived {
            // The add loop combines onto whatever delegate is current at the moment of the
            // exchange, so handlers run in subscription order.
            add {
 OnParameterReceivedHandler __d, __t;
                	do { __d = this.onParameterReceived;
                    __t = (OnParameterReceivedHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnParameterReceivedHandler>(ref this.onParameterReceived, __t, __d)); 
 }
            remove { 
 OnParameterReceivedHandler __d, __t;
                	do { __d = this.onParameterReceived;
                    __t = (OnParameterReceivedHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnParameterReceivedHandler>(ref this.onParameterReceived, __t, __d));
 }
        }


        /// <summary>
        /// Requests a password from the application.
        /// </summary>
        [Description("Requests a password from the application.")]
        public event OnPasswordNeededHandler OnPasswordNeeded {
            // Same compare-and-swap subscription. FirePasswordNeeded copies both the Password and
            // Cancel values back to its caller.
            add {
 OnPasswordNeededHandler __d, __t;
                	do { __d = this.onPasswordNeeded;
                    __t = (OnPasswordNeededHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnPasswordNeededHandler>(ref this.onPasswordNeeded, __t, __d)); 
 }
            remove { 
 OnPasswordNeededHandler __d, __t;
                	do { __d = this.onPasswordNeeded;
                    __t = (OnPasswordNeededHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnPasswordNeededHandler>(ref this.onPasswordNeeded, __t, __d));
 }
        }


        /// <summary>
        /// Same subscription pattern, feeding FireReadOption. That method returns the handler's
        /// Value and Success through one-element arrays.
        /// </summary>
        [Description("Fires when the client sends in a read option request.")]
        public event OnReadOptionHandler OnReadOption {
            // Shares the retry loop used by every event in this region. Adding the same handler
            // twice makes it run twice per event.
            add {
 OnReadOptionHandler __d, __t;
                	do { __d = this.onReadOption;
                    __t = (OnReadOptionHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnReadOptionHandler>(ref this.onReadOption, __t, __d)); 
 }
            remove { 
 OnReadOptionHandler __d, __t;
                	do { __d = this.onReadOption;
                    __t = (OnReadOptionHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnReadOptionHandler>(ref this.onReadOption, __t, __d));
 }
        }


        /// <summary>
        /// Requests certificate selection criteria from the application.
        /// </summary>
        [Description("Requests certificate selection criteria from the application.")]
        public event OnSelectCertHandler OnSelectCert {
            // Same compare-and-swap subscription. FireSelectCert exposes five selection strings
            // that handlers may overwrite and that are copied back.
            add {
 OnSelectCertHandler __d, __t;
                	do { __d = this.onSelectCert;
                    __t = (OnSelectCertHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSelectCertHandler>(ref this.onSelectCert, __t, __d)); 
 }
            remove { 
 OnSelectCertHandler __d, __t;
                	do { __d = this.onSelectCert;
                    __t = (OnSelectCertHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSelectCertHandler>(ref this.onSelectCert, __t, __d));
 }
        }


        /// <summary>
        /// This event signifies the processing of an atomic signing request.
        /// </summary>
        /// <remarks>
        /// The application can inspect the signing request and set the <i>Allow</i> flag to false to decline it.
        /// </remarks>
        [Description("This event signifies the processing of an atomic signing request.")]
        public event OnSignRequestHandler OnSignRequest {
            // Same compare-and-swap subscription. FireSignRequest copies the handler's Allow flag
            // back, which lets a handler decline a signing request.
            add {
 OnSignRequestHandler __d, __t;
                	do { __d = this.onSignRequest;
                    __t = (OnSignRequestHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSignRequestHandler>(ref this.onSignRequest, __t, __d)); 
 }
            remove { 
 OnSignRequestHandler __d, __t;
                	do { __d = this.onSignRequest;
                    __t = (OnSignRequestHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSignRequestHandler>(ref this.onSignRequest, __t, __d));
 }
        }


        /// <summary>
        /// This event signifies completion of the processing of an atomic signing request.
        /// </summary>
        /// <remarks>
        /// Once a signing request has been processed and the signature created, this event reports the request details together with the resulting <i>Signature</i>.
        /// </remarks>
        [Description("This event signifies completion of the processing of an atomic signing request.")]
        public event OnSignRequestCompletedHandler OnSignRequestCompleted {
            // Same compare-and-swap subscription. FireSignRequestCompleted passes the resulting
            // signature bytes and copies nothing back.
            add {
 OnSignRequestCompletedHandler __d, __t;
                	do { __d = this.onSignRequestCompleted;
                    __t = (OnSignRequestCompletedHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSignRequestCompletedHandler>(ref this.onSignRequestCompleted, __t, __d)); 
 }
            remove { 
 OnSignRequestCompletedHandler __d, __t;
                	do { __d = this.onSignRequestCompleted;
                    __t = (OnSignRequestCompletedHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnSignRequestCompletedHandler>(ref this.onSignRequestCompleted, __t, __d));
 }
        }


        /// <summary>
        /// Fires when the component is ready to request a timestamp from an external TSA.
        /// </summary>
        /// <remarks>
        /// This event fires when a request to an external timestamp server (TSA) is ready to be sent. The application can keep track of the request or build a new one.
        /// <para>Set the <i>SuppressDefault</i> parameter to true in case the application employs own means to retrieve a timestamp and return it to the component in the <i>TimestampResponse</i> parameter.</para>
        /// </remarks>
        [Description("Fires when the component is ready to request a timestamp from an external TSA.")]
        public event OnTimestampRequestHandler OnTimestampRequest {
            // Same compare-and-swap subscription. FireTimestampRequest copies back both
            // TimestampResponse and SuppressDefault.
            add {
 OnTimestampRequestHandler __d, __t;
                	do { __d = this.onTimestampRequest;
                    __t = (OnTimestampRequestHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTimestampRequestHandler>(ref this.onTimestampRequest, __t, __d)); 
 }
            remove { 
 OnTimestampRequestHandler __d, __t;
                	do { __d = this.onTimestampRequest;
                    __t = (OnTimestampRequestHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTimestampRequestHandler>(ref this.onTimestampRequest, __t, __d));
 }
        }


        /// <summary>
        /// Fires when a client certificate needs to be validated.
        /// </summary>
        [Description("Fires when a client certificate needs to be validated.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate {
            // Same compare-and-swap subscription. FireTLSCertValidate copies the handler's Accept
            // flag back to its caller.
            add {
 OnTLSCertValidateHandler __d, __t;
                	do { __d = this.onTLSCertValidate;
                    __t = (OnTLSCertValidateHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSCertValidateHandler>(ref this.onTLSCertValidate, __t, __d)); 
 }
            remove { 
 OnTLSCertValidateHandler __d, __t;
                	do { __d = this.onTLSCertValidate;
                    __t = (OnTLSCertValidateHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSCertValidateHandler>(ref this.onTLSCertValidate, __t, __d));
 }
        }


        /// <summary>
        /// Reports the setup of a TLS session.
        /// </summary>
        [Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished {
            // Same compare-and-swap subscription. FireTLSEstablished reports only the connection
            // ID.
            add {
 OnTLSEstablishedHandler __d, __t;
                	do { __d = this.onTLSEstablished;
                    __t = (OnTLSEstablishedHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSEstablishedHandler>(ref this.onTLSEstablished, __t, __d)); 
 }
            remove { 
 OnTLSEstablishedHandler __d, __t;
                	do { __d = this.onTLSEstablished;
                    __t = (OnTLSEstablishedHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSEstablishedHandler>(ref this.onTLSEstablished, __t, __d));
 }
        }


        /// <summary>
        /// Fires when a newly established client connection initiates a TLS handshake.
        /// </summary>
        /// <remarks>
        /// Application code can use the event to make last-minute changes to the TLS parameters employed in the session, or set <i>Abort</i> to true to cancel the handshake.
        /// </remarks>
        [Description("Fires when a newly established client connection initiates a TLS handshake.")]
        public event OnTLSHandshakeHandler OnTLSHandshake {
            // Same compare-and-swap subscription. FireTLSHandshake copies the handler's Abort flag
            // back, so a handler can cancel the handshake.
            add {
 OnTLSHandshakeHandler __d, __t;
                	do { __d = this.onTLSHandshake;
                    __t = (OnTLSHandshakeHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSHandshakeHandler>(ref this.onTLSHandshake, __t, __d)); 
 }
            remove { 
 OnTLSHandshakeHandler __d, __t;
                	do { __d = this.onTLSHandshake;
                    __t = (OnTLSHandshakeHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSHandshakeHandler>(ref this.onTLSHandshake, __t, __d));
 }
        }


        /// <summary>
        /// Requests a pre-shared key for TLS-PSK.
        /// </summary>
        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK {
            // Same compare-and-swap subscription. FireTLSPSK copies the handler's PSK and
            // ciphersuite strings back to its caller.
            add {
 OnTLSPSKHandler __d, __t;
                	do { __d = this.onTLSPSK;
                    __t = (OnTLSPSKHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSPSKHandler>(ref this.onTLSPSK, __t, __d)); 
 }
            remove { 
 OnTLSPSKHandler __d, __t;
                	do { __d = this.onTLSPSK;
                    __t = (OnTLSPSKHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSPSKHandler>(ref this.onTLSPSK, __t, __d));
 }
        }


        /// <summary>
        /// Reports closure of a TLS session.
        /// </summary>
        [Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown {
            // Same compare-and-swap subscription. FireTLSShutdown reports only the connection ID.
            add {
 OnTLSShutdownHandler __d, __t;
                	do { __d = this.onTLSShutdown;
                    __t = (OnTLSShutdownHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSShutdownHandler>(ref this.onTLSShutdown, __t, __d)); 
 }
            remove { 
 OnTLSShutdownHandler __d, __t;
                	do { __d = this.onTLSShutdown;
                    __t = (OnTLSShutdownHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnTLSShutdownHandler>(ref this.onTLSShutdown, __t, __d));
 }
        }


        /// <summary>
        /// Fires when the client sends in a write option request.
        /// </summary>
        [Description("Fires when the client sends in a write option request.")]
        public event OnWriteOptionHandler OnWriteOption {
            // Same compare-and-swap subscription. FireWriteOption passes a name and value and
            // copies nothing back.
            add {
 OnWriteOptionHandler __d, __t;
                	do { __d = this.onWriteOption;
                    __t = (OnWriteOptionHandler)Delegate.Combine(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnWriteOptionHandler>(ref this.onWriteOption, __t, __d)); 
 }
            remove { 
 OnWriteOptionHandler __d, __t;
                	do { __d = this.onWriteOption;
                    __t = (OnWriteOptionHandler)Delegate.Remove(__d, value);;
                } while (__d != System.Threading.Interlocked.CompareExchange<OnWriteOptionHandler>(ref this.onWriteOption, __t, __d));
 }
        }

        #endregion

        #region Runtime Properties

        /// <summary>
        /// Plain field with no locking. Every Fire method reads it on each call, so changing it
        /// while the server is active affects the next event raised.
        /// </summary>
        System.Windows.Forms.Control invoker;

        /// <summary>
        /// If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public System.Windows.Forms.Control InvokeThrough {
            get { return invoker; }
            // Setting null turns marshalling off, so every handler then runs on the thread that
            // calls the Fire method.
            set { invoker = value; }
        }

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            // Forwards to the engine rather than exposing syncObj. The setter hands the object to
            // the engine as well, and no value is kept in this class.
            get { return obj.O(); }
            set { obj.a(value); }
        }
        #endregion

        #region Runtime Events

        /// <summary>
        /// Template for every Fire method below. With no subscriber it returns at once. Otherwise
        /// it builds a fresh args object, runs the handler, and turns any handler exception into an
        /// OnError notification plus a call to obj.f. A handler's exception therefore does not
        /// reach this method's caller unless the OnError handler itself throws.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		object __lock = null; 
            if (this.onSupercoreIntercept != null) {
                DcauthwebserverSupercoreInterceptEventArgs _retval = new DcauthwebserverSupercoreInterceptEventArgs();
                // Every args object gets Charset from the engine at fire time, so a change between
                // events shows up in the next args.
                _retval.Charset = ((zp)obj).IP();
                _retval._opId = opId;
                _retval._id = id;
                _retval._obj = sbbObj;
                try {
                    // Marshals only when a control is set and the current thread is not that
                    // control's thread. A Fire call already on the control's thread runs the
                    // handler directly.
                    if (invoker != null && (invoker.InvokeRequired)) {
                        // Holding syncObj for the whole marshalled call means other threads firing
                        // through the invoker block here until this handler has finished.
                        lock (__lock = syncObj)  {
                          	// Posts the handler to the control's thread, with this component as
                          	// sender and the shared args object, which the handler may modify.
                          	IAsyncResult ar = invoker.BeginInvoke(this.onSupercoreIntercept, new object[]{this, _retval});
                          	// Polls completion in steps of 10 through zz.H with syncObj. This
                          	// thread does not continue until the handler has run on the control's
                          	// thread.
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	// Completes the asynchronous call started above before the method
                          	// moves on.
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        // Direct path: the handler runs synchronously on the calling thread.
                        this.onSupercoreIntercept(this, _retval);
                    }
                } catch (Exception _ex) {
                    // Wraps the handler's exception with code -1 and a message naming the event,
                    // so OnError subscribers can tell which handler failed.
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
                    // OnError is raised directly on the current thread, never through
                    // InvokeThrough, and only if it has subscribers. Its ErrorCode and Description
                    // are read from the wrapper.
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    // Runs whether or not OnError has subscribers, so obj.f receives every wrapped
                    // handler failure.
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// In/out pattern: accept is a one-element array whose first slot seeds the args and later
        /// receives the handler's decision. With no subscriber the slot is never touched, so the
        /// caller's preset value stands. When a handler is subscribed, the array must hold at least
        /// one element; a null or empty array throws before the try block, and this method does not
        /// catch that.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
        {
		object __lock = null; 
            if (this.onAccept != null) {
           		DcauthwebserverAcceptEventArgs _retval = new DcauthwebserverAcceptEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._RemoteAddress = remoteAddress;
				_retval._RemotePort = remotePort;
				// Seeding from the caller lets a handler that ignores Accept keep the caller's
				// default, for example true to accept every peer.
				_retval._Accept = accept[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onAccept, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onAccept(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the Accept event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // Written back after the catch as well. If a handler sets Accept to false and then
		        // throws, accept[0] still ends up false, while OnError reports the throw.
		        accept[0] = _retval._Accept;
            }
        }

        /// <summary>
        /// Passes the request's HTTP method, URI, authentication method and credentials as
        /// received. allow[0] seeds Allow and receives the handler's final answer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow)
        {
		object __lock = null; 
            if (this.onAuthAttempt != null) {
           		DcauthwebserverAuthAttemptEventArgs _retval = new DcauthwebserverAuthAttemptEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._ConnectionID = connectionID;
				_retval._HTTPMethod = HTTPMethod;
				_retval._URI = URI;
				_retval._AuthMethod = authMethod;
				_retval._Username = username;
				_retval._Password = password;
				// Preset from the caller, so the engine's own verdict reaches the handler and
				// holds unless the handler changes it.
				_retval._Allow = allow[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onAuthAttempt, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onAuthAttempt(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // Example: the caller presets allow[0] to false and a handler sets Allow to true.
		        // After this copy the caller sees true and can treat the attempt as accepted.
		        allow[0] = _retval._Allow;
            }
        }

        /// <summary>
        /// Notification only. No value flows back, so changes a handler makes to the args are
        /// discarded once it returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
		object __lock = null; 
            if (this.onConnect != null) {
                DcauthwebserverConnectEventArgs _retval = new DcauthwebserverConnectEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionID = connectionID;
                _retval._RemoteAddress = remoteAddress;
                _retval._RemotePort = remotePort;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onConnect, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onConnect(this, _retval);
                    }
                } catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the Connect event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Hands a connection's custom parameter string to handlers unparsed. Nothing is returned
        /// to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCustomParametersReceived(long connectionId, string value) {
		object __lock = null; 
            if (this.onCustomParametersReceived != null) {
                DcauthwebserverCustomParametersReceivedEventArgs _retval = new DcauthwebserverCustomParametersReceivedEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionId = connectionId;
                _retval._Value = value;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onCustomParametersReceived, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onCustomParametersReceived(this, _retval);
                    }
                } catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the CustomParametersReceived event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Reports a closed connection by its ID alone. Like FireConnect, it returns nothing to its
        /// caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID) {
		object __lock = null; 
            if (this.onDisconnect != null) {
                DcauthwebserverDisconnectEventArgs _retval = new DcauthwebserverDisconnectEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionID = connectionID;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onDisconnect, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onDisconnect(this, _retval);
                    }
                } catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the Disconnect event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Same dispatch as the other Fire methods, except for its catch block. The exception is
        /// never routed back into OnError, because the failing handler is OnError's own.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, int errorCode, string description) {
		object __lock = null; 
            if (this.onError != null) {
                DcauthwebserverErrorEventArgs _retval = new DcauthwebserverErrorEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionID = connectionID;
                _retval._ErrorCode = errorCode;
                _retval._Description = description;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onError, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onError(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Passes the operation ID, hash algorithm, parameter string and data. signedData[0] seeds
        /// SignedData and receives the handler's result.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		object __lock = null; 
            if (this.onExternalSign != null) {
                DcauthwebserverExternalSignEventArgs _retval = new DcauthwebserverExternalSignEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionID = connectionID;
                _retval._OperationId = operationId;
                _retval._HashAlgorithm = hashAlgorithm;
                _retval._Pars = pars;
                _retval._Data = data;
                // The caller's preset value is visible to the handler. A handler that leaves
                // SignedData alone returns that same value.
                _retval._SignedData = signedData[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onExternalSign, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onExternalSign(this, _retval);
                    }
					} catch (Exception _ex) {
					 zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + _ex.Message);
					 if (this.onError != null) {
					 	DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					 }
					 obj.f(_sbe);
					}
		        // Copied back even when the handler threw, so a value written before the throw
		        // reaches the caller. The array needs at least one element whenever a handler is
		        // subscribed.
		        signedData[0] = _retval._SignedData;
            }
        }

        /// <summary>
        /// keySecret[0] seeds KeySecret and receives what a handler supplies for the given key ID.
        /// With no subscriber the caller's array is left untouched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireKeySecretNeeded(long connectionId, string keyId, string[] keySecret) {
		object __lock = null; 
            if (this.onKeySecretNeeded != null) {
                DcauthwebserverKeySecretNeededEventArgs _retval = new DcauthwebserverKeySecretNeededEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionId = connectionId;
                _retval._KeyId = keyId;
                _retval._KeySecret = keySecret[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onKeySecretNeeded, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onKeySecretNeeded(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the KeySecretNeeded event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
		        // Copied after the catch, so the secret reaches the caller unchanged if the
		        // handler never assigned it.
		        keySecret[0] = _retval._KeySecret;
            }
        }

        /// <summary>
        /// One call per log line, with no output values. logType and details are passed to handlers
        /// unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLog(long connectionId, int logType, string details) {
		object __lock = null; 
            if (this.onLog != null) {
                DcauthwebserverLogEventArgs _retval = new DcauthwebserverLogEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionId = connectionId;
                _retval._LogType = logType;
                _retval._Details = details;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onLog, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onLog(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the Log event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Carries an event ID and parameter string with no connection ID. Nothing is copied back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
		object __lock = null; 
            if (this.onNotification != null) {
                DcauthwebserverNotificationEventArgs _retval = new DcauthwebserverNotificationEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._EventID = eventID;
                _retval._EventParam = eventParam;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onNotification, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onNotification(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Delivers one standard request parameter, as a name and value pair, per call for the
        /// given connection. Nothing returns to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireParameterReceived(long connectionId, string name, string value) {
		object __lock = null; 
            if (this.onParameterReceived != null) {
                DcauthwebserverParameterReceivedEventArgs _retval = new DcauthwebserverParameterReceivedEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionId = connectionId;
                _retval._Name = name;
                _retval._Value = value;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onParameterReceived, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onParameterReceived(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the ParameterReceived event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Two in/out arrays: password[0] and cancel[0] seed the args and are both overwritten
        /// afterwards. Each array must hold at least one element when a handler is subscribed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePasswordNeeded(string neededFor, string id, string[] password, bool[] cancel)
        {
		object __lock = null; 
            if (this.onPasswordNeeded != null) {
           		DcauthwebserverPasswordNeededEventArgs _retval = new DcauthwebserverPasswordNeededEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._NeededFor = neededFor;
				_retval._Id = id;
				_retval._Password = password[0];
				// Seeded from the caller, so cancel[0] stays as preset unless the handler changes
				// Cancel.
				_retval._Cancel = cancel[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onPasswordNeeded, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onPasswordNeeded(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // Example: the caller passes ["", false] and a handler sets Password to "pw" and
		        // Cancel to false. The caller then reads "pw" and false.
		        password[0] = _retval._Password;
		        cancel[0] = _retval._Cancel;
            }
        }

        /// <summary>
        /// Lets a handler answer a read-option request. value[0] and success[0] go in and come
        /// back, and the caller decides from success[0] whether value[0] is meaningful.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadOption(long connectionId, string name, string[] value, bool[] success)
        {
		object __lock = null; 
            if (this.onReadOption != null) {
           		DcauthwebserverReadOptionEventArgs _retval = new DcauthwebserverReadOptionEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._ConnectionId = connectionId;
				_retval._Name = name;
				_retval._Value = value[0];
				_retval._Success = success[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onReadOption, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onReadOption(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the ReadOption event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // Both results are copied back after the catch, even if the handler threw partway.
		        value[0] = _retval._Value;
		        success[0] = _retval._Success;
            }
        }

        /// <summary>
        /// Five in/out arrays, one per selection field, each seeded from and written back to its
        /// first slot. Every array must hold at least one element when a handler is subscribed, or
        /// the first short one throws before the handler runs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSelectCert(long connectionId, string[] commonName, string[] keyID, string[] keyUsage, string[] fingerprint, string[] storeType) {
		object __lock = null; 
            if (this.onSelectCert != null) {
                DcauthwebserverSelectCertEventArgs _retval = new DcauthwebserverSelectCertEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionId = connectionId;
                _retval._CommonName = commonName[0];
                _retval._KeyID = keyID[0];
                _retval._KeyUsage = keyUsage[0];
                _retval._Fingerprint = fingerprint[0];
                _retval._StoreType = storeType[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onSelectCert, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onSelectCert(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the SelectCert event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
                // Written back in the same order as read. A field the handler did not touch
                // returns the caller's original value.
                commonName[0] = _retval._CommonName;
                keyID[0] = _retval._KeyID;
                keyUsage[0] = _retval._KeyUsage;
                fingerprint[0] = _retval._Fingerprint;
                storeType[0] = _retval._StoreType;
            }
        }

        /// <summary>
        /// The hash array reference is placed in the args as is, alongside the method, algorithm,
        /// key ID and parameter strings. allow[0] carries the handler's approval back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignRequest(long connectionId, int method, string hashAlgorithm, byte[] hash, string keyID, string pars, string methodPars, bool[] allow)
        {
		object __lock = null; 
            if (this.onSignRequest != null) {
           		DcauthwebserverSignRequestEventArgs _retval = new DcauthwebserverSignRequestEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._ConnectionId = connectionId;
				_retval._Method = method;
				_retval._HashAlgorithm = hashAlgorithm;
				_retval._Hash = hash;
				_retval._KeyID = keyID;
				_retval._Pars = pars;
				_retval._MethodPars = methodPars;
				_retval._Allow = allow[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onSignRequest, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onSignRequest(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the SignRequest event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // Example: the caller presets allow[0] to true and a handler sets Allow to false.
		        // After this line the caller sees false and can decline the request.
		        allow[0] = _retval._Allow;
            }
        }

        /// <summary>
        /// Reports a finished signing request with the same fields as FireSignRequest plus the
        /// signature bytes. Nothing is copied back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignRequestCompleted(long connectionId, int method, string hashAlgorithm, byte[] hash, string keyID, string pars, string methodPars, byte[] signature) {
		object __lock = null; 
            if (this.onSignRequestCompleted != null) {
                DcauthwebserverSignRequestCompletedEventArgs _retval = new DcauthwebserverSignRequestCompletedEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionId = connectionId;
                _retval._Method = method;
                _retval._HashAlgorithm = hashAlgorithm;
                _retval._Hash = hash;
                _retval._KeyID = keyID;
                _retval._Pars = pars;
                _retval._MethodPars = methodPars;
                _retval._Signature = signature;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onSignRequestCompleted, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onSignRequestCompleted(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the SignRequestCompleted event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// timestampResponse[0] and suppressDefault[0] seed the args and come back. A handler that
        /// obtains its own response can return it here and set SuppressDefault.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault)
        {
		object __lock = null; 
            if (this.onTimestampRequest != null) {
           		DcauthwebserverTimestampRequestEventArgs _retval = new DcauthwebserverTimestampRequestEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._TSA = TSA;
				_retval._TimestampRequest = timestampRequest;
				_retval._TimestampResponse = timestampResponse[0];
				_retval._SuppressDefault = suppressDefault[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onTimestampRequest, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onTimestampRequest(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // Both values are copied back. The caller can read suppressDefault[0] to decide
		        // whether to skip its own request to the server named in TSA.
		        timestampResponse[0] = _retval._TimestampResponse;
		        suppressDefault[0] = _retval._SuppressDefault;
            }
        }

        /// <summary>
        /// accept[0] seeds Accept and receives the handler's verdict on the client certificate for
        /// the given connection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(long connectionID, bool[] accept)
        {
		object __lock = null; 
            if (this.onTLSCertValidate != null) {
           		DcauthwebserverTLSCertValidateEventArgs _retval = new DcauthwebserverTLSCertValidateEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._ConnectionID = connectionID;
				_retval._Accept = accept[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onTLSCertValidate, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onTLSCertValidate(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // As in FireAccept, a handler that throws after setting Accept still has its value
		        // copied back.
		        accept[0] = _retval._Accept;
            }
        }

        /// <summary>
        /// Pure notification, with only the connection ID as data.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
		object __lock = null; 
            if (this.onTLSEstablished != null) {
                DcauthwebserverTLSEstablishedEventArgs _retval = new DcauthwebserverTLSEstablishedEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionID = connectionID;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onTLSEstablished, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onTLSEstablished(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Passes the requested server name. abort[0] seeds Abort and receives the handler's
        /// choice, so a handler can cancel the handshake.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(long connectionID, string serverName, bool[] abort)
        {
		object __lock = null; 
            if (this.onTLSHandshake != null) {
           		DcauthwebserverTLSHandshakeEventArgs _retval = new DcauthwebserverTLSHandshakeEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._ConnectionID = connectionID;
				_retval._ServerName = serverName;
				_retval._Abort = abort[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onTLSHandshake, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onTLSHandshake(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        abort[0] = _retval._Abort;
            }
        }

        /// <summary>
        /// PSK[0] and ciphersuite[0] are both in/out. The handler receives the client's identity
        /// and returns the key and ciphersuite for it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
        {
		object __lock = null; 
            if (this.onTLSPSK != null) {
           		DcauthwebserverTLSPSKEventArgs _retval = new DcauthwebserverTLSPSKEventArgs();
				_retval.Charset = ((zp)obj).IP();
				_retval._ConnectionID = connectionID;
				_retval._Identity = identity;
				_retval._PSK = PSK[0];
				_retval._Ciphersuite = ciphersuite[0];
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onTLSPSK, new object[]{this, _retval});
							while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onTLSPSK(this, _retval);
                    }
				} catch (Exception _ex) {
					zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + _ex.Message);
					if (this.onError != null) {
						DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
						_error._ErrorCode = _sbe.p();
						_error._Description = _sbe.W();
						this.onError(this, _error);
					}
					obj.f(_sbe);
            	}
		        // Both strings are written back after the catch; untouched fields keep the
		        // caller's presets.
		        PSK[0] = _retval._PSK;
		        ciphersuite[0] = _retval._Ciphersuite;
            }
        }

        /// <summary>
        /// Pure notification, with only the connection ID as data.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
		object __lock = null; 
            if (this.onTLSShutdown != null) {
                DcauthwebserverTLSShutdownEventArgs _retval = new DcauthwebserverTLSShutdownEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionID = connectionID;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onTLSShutdown, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onTLSShutdown(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        /// <summary>
        /// Passes a write-option name and value for a connection. Unlike FireReadOption, nothing
        /// comes back to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireWriteOption(long connectionId, string name, string value) {
		object __lock = null; 
            if (this.onWriteOption != null) {
                DcauthwebserverWriteOptionEventArgs _retval = new DcauthwebserverWriteOptionEventArgs();
                _retval.Charset = ((zp)obj).IP();
                _retval._ConnectionId = connectionId;
                _retval._Name = name;
                _retval._Value = value;
                try {
                    if (invoker != null && (invoker.InvokeRequired)) {
                        lock (__lock = syncObj)  {
                          	IAsyncResult ar = invoker.BeginInvoke(this.onWriteOption, new object[]{this, _retval});
                          	while(!ar.IsCompleted)
                            	zz.H(syncObj, 10);
                          	invoker.EndInvoke(ar);
                        }
                    } else {
                        this.onWriteOption(this, _retval);
                    }
                }
                catch (Exception _ex) {
                    zi _sbe = new zi(_ex, -1, "An unhandled error occurred in the WriteOption event handler: " + _ex.Message);
                    if (this.onError != null) {
                        DcauthwebserverErrorEventArgs _error = new DcauthwebserverErrorEventArgs();
                        _error._ErrorCode = _sbe.p();
                        _error._Description = _sbe.W();
                        this.onError(this, _error);
                    }
                    obj.f(_sbe);
                }
            }
        }

        #endregion
        #region Public Properties
        /// <summary>
        /// Provides access to external signing and DC parameters.
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Provides access to external signing and DC parameters.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]        [ReadOnly(true)]
        public ExternalCrypto ExternalCrypto {
            // Each read builds a new ExternalCrypto wrapper around the engine object, so two reads
            // return distinct wrapper instances. A null engine object reads as null. zi failures
            // surface as SecureBlackboxDcauthwebserverException.
            get {
                try {
                    QOQ val = obj.DP();
                    return  val != null ? new ExternalCrypto(val) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxDcauthwebserverException(_ex);
                }
            }
        }


        /// <summary>
        /// Designer convention: returning false tells the designer not to generate code for this
        /// read-only object property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] 
        private bool ShouldSerializeExternalCrypto() { return false; }
        
        /// <summary>
        /// Populates the pinned client details.
        /// <para>This property contains the pinned client details. See <see cref="TLSClientEntry"/> object description for more details.</para>
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("DCAuthWebServer")]
        [Description("Populates the pinned client details.")]
        [ReadOnly(true)]
        public TLSClientEntry PinnedClient {
            // Builds a fresh TLSClientEntry around the engine object on every read, or returns
            // null when the engine has none. PinClient is the method that sets this client.
            get {
                try {
                    QOv val = obj.Ic();
                    return  val != null ? new TLSClientEntry(val) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxDcauthwebserverException(_ex);
                }
            }
        }


        /// <summary>
        /// Always false, so the designer never writes PinnedClient into generated code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] 
        private bool ShouldSerializePinnedClient() { return false; }
        
        /// <summary>
        /// Contains the certificate chain of the pinned client.
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Contains the certificate chain of the pinned client.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public CertificateList PinnedClientChain {
            // Builds a fresh CertificateList on each read, passing true as the second argument,
            // where ServerCertificates and SigningChain pass false. zi failures become the general
            // SecureBlackboxException here, unlike the single-value properties.
            get {
                try {
                    QnT val = obj.Iq();
                    return  val != null ? new CertificateList(val, true, 0) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }    
        }
        
        /// <summary>
        /// The server's TLS certificates.
        /// <para>The server should have at least one certificate to operate. The list of available certificates is expressed by a <see cref="CertificateList"/> object, which contains certificates in the internal <see cref="Certificate"/> representation.</para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The server's TLS certificates.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public CertificateList ServerCertificates {
            // Returns a new CertificateList wrapper on each read, or null when the engine has
            // none.
            get {
                try {
                    QnT val = obj.Io();
                    return  val != null ? new CertificateList(val, false, 0) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }    
            // Passes the list's underlying object, cast to QnT, to the engine; null clears it. If
            // the underlying object is not a QnT, the cast throws InvalidCastException, which the
            // zi catch does not convert.
            set {
                try {
                    obj.Pi(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        
        /// <summary>
        /// The certificate to be used for signing.
        /// <para>This property specifies the certificate that will be used for performing the actual signing. See <see cref="Certificate"/> class for details.</para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The certificate to be used for signing.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public nsoftware.SecureBlackbox.Certificate SigningCertificate {
            // Wraps the engine's certificate in a new Certificate on each read; null when none is
            // set.
            get {
                try {
                    Qnc val = obj.Dw();
                    return  val != null ? new nsoftware.SecureBlackbox.Certificate(val) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxDcauthwebserverException(_ex);
                }
            }
            // Passes value.Unwrap() to the engine, or null to clear it. Only zi exceptions are
            // converted.
            set {
                try {
                    obj.Z(value != null ? value.Unwrap() : null);
                }
                catch (zi _ex) {
                    throw new SecureBlackboxDcauthwebserverException(_ex);
                }
            }
        }
        /// <summary>
        /// The designer serializes this property only while a certificate is set. Each check reads
        /// SigningCertificate, which builds a wrapper.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] 
        private bool ShouldSerializeSigningCertificate() { return this.SigningCertificate != null; }
        
        /// <summary>
        /// The signing certificate chain.
        /// <para>The property contains certificates that should accompany the signing certificate.</para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The signing certificate chain.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public CertificateList SigningChain {
            // A new CertificateList wrapper on each read, or null when the engine has no chain.
            get {
                try {
                    QnT val = obj.De();
                    return  val != null ? new CertificateList(val, false, 0) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }    
            // Same cast-to-QnT hand-off as ServerCertificates; null clears the chain.
            set {
                try {
                    obj.VB(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Manages network connection settings.
        /// <para>You should refer to <see cref="SocketSettings"/> object description for the details of those settings.</para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Manages network connection settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]        [Browsable(true)]
        [ReadOnly(true)]
        public nsoftware.SecureBlackbox.SocketSettings SocketSettings {
            // A new SocketSettings wrapper around the engine object on each read. There is no
            // setter, so settings are changed through the returned object.
            get {
                try {
                    Db val = obj.Ij();
                    return  val != null ? new nsoftware.SecureBlackbox.SocketSettings(val) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxDcauthwebserverException(_ex);
                }
            }
        }


        /// <summary>
        /// Always false, so socket settings are not written into designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] 
        private bool ShouldSerializeSocketSettings() { return false; }
        
        /// <summary>
        /// Manages TLS layer settings.
        /// <para>Use this property to configure and inspect TLS layer settings. You should refer to <see cref="TLSSettings"/> object description for the details of those settings.</para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Manages TLS layer settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]        [Browsable(true)]
        [ReadOnly(true)]
        public TLSSettings TLSSettings {
            // A new TLSSettings wrapper on each read. There is no setter; configuration goes
            // through the returned object.
            get {
                try {
                    zQ val = obj.Ir();
                    return  val != null ? new TLSSettings(val) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxDcauthwebserverException(_ex);
                }
            }
        }


        /// <summary>
        /// Always false, so TLS settings are not written into designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] 
        private bool ShouldSerializeTLSSettings() { return false; }
        
        /// <summary>
        /// Provides a list of registered users.
        /// </summary>
        [Browsable(false)]
        [Category("DCAuthWebServer")]
        [Description("Provides a list of registered users.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]        public UserAccountList Users {
            // A new UserAccountList wrapper on each read, or null when the engine has none.
            get {
                try {
                    QJs val = obj.Iz();
                    return  val != null ? new UserAccountList(val, false, 0) : null;
                }
                catch (zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }    
            // Passes the list's underlying object, cast to QJs, to the engine; null clears it. A
            // failed cast is not converted by the zi catch.
            set {
                try {
                    obj.PX(value != null ? (QJs)value.GetUnderlyingObject() : null);
                }
                catch (zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        
        /// <summary>
        /// Indicates whether the server is active and is listening to new connections.
        /// </summary>
        [Browsable(false)]
        [Category("DCAuthWebServer")]
        [Description("Indicates whether the server is active and is listening to new connections.")]        [ReadOnly(true)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Active {
            // Read-only. The value follows the engine, which changes state through Start and Stop.
            get	{
                try {
                    return obj.II();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the content of AllowOrigin header of the service reply.
        /// <para><para><i>Default value</i>: ""</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the content of AllowOrigin header of the service reply.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string AllowOrigin {
            // Reads the engine's current value, which the constructor sets to "".
            get	{
                try {
                    return obj.IA();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            // Any string, including null, goes to the engine unchanged.
            set	{
                try {
                    obj.Pw(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Enables or disables basic authentication.
        /// <para><para><i>Default value</i>: false</para> <para>This parameter enables basic authentication in the server. <br/></para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Enables or disables basic authentication.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AuthBasic {
            // Reflects the engine's flag, which the constructor sets to false.
            get	{
                try {
                    return obj.Ie();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            // Forwarded as is. Combined with AuthDigest and Users, this controls how requests are
            // authenticated.
            set	{
                try {
                    obj.PF(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Enables or disables digest authentication.
        /// <para><para><i>Default value</i>: false</para> <para>This parameter enables digest authentication in the server. Set the <see cref="AuthRealm"/> property to define server's authentication realm. </para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Enables or disables digest authentication.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AuthDigest {
            get	{
                try {
                    return obj.IP();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            // Forwarded unchanged. AuthRealm and AuthDigestExpire supply the realm and lifetime
            // used with digest authentication.
            set	{
                try {
                    obj.Pr(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies digest expiration time for digest authentication.
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies digest expiration time for digest authentication.")]
        [DefaultValue(20)]
        [Browsable(true)]
        public int AuthDigestExpire {
            // Starts at 20 from the constructor. No range check happens here, so any int reaches
            // the engine.
            get	{
                try {
                    return obj.IG();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Pc(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies authentication realm for digest and NTLM authentication.
        /// <para><para><i>Default value</i>: "SecureBlackbox"</para> <para>This property sets the realm of digest authentication. Use <see cref="AuthDigest"/> property to enable digest authentication. </para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies authentication realm for digest and NTLM authentication.")]
        [DefaultValue("SecureBlackbox")]
        [Browsable(true)]
        public string AuthRealm {
            // Starts at "SecureBlackbox" from the constructor.
            get	{
                try {
                    return obj.Iw();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Pe(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }

        /// <summary>
        /// Indicates the bound listening port.
        /// <para>The bound port differs from the <i>Port</i> property in that the socket can be bound to one of the dynamically allocated ports if the <see cref="PortRangeFrom"/> and <see cref="PortRangeTo"/> properties are set to non-zero values. In such case, the bound port will display the actual value allocated for the listener.</para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Indicates the bound listening port.")]        [DefaultValue(0)]
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BoundPort {
            // Read-only. Example from the remarks: with PortRangeFrom 8000 and PortRangeTo 8010,
            // this reports whichever port in that range was actually bound, while Port keeps its
            // own value.
            get	{
                try {
                    return obj.IN();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Enables or disables certificate-based client authentication.
        /// <para><para><i>Default value</i>: DcauthwebserverClientAuths.ccatNoAuth</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Enables or disables certificate-based client authentication.")]
        [DefaultValue(DcauthwebserverClientAuths.ccatNoAuth)]
        [Browsable(true)]
        public DcauthwebserverClientAuths ClientAuth {
            // The engine's integer is cast to the enum, so an integer with no named member comes
            // back as an unnamed enum value rather than an error.
            get	{
                try {
                    return (DcauthwebserverClientAuths)(obj.DF());
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            // The enum is cast to int for the engine; the constructor uses the integer 0 for the
            // same call.
            set	
            {
                try {
                    obj.PJ((int)value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Indicates the endpoint where the error originates from.
        /// <para><para><i>Default value</i>: DcauthwebserverErrorOrigins.eoLocal</para> <para>This property holds a flag that indicates the origin of the error.</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Indicates the endpoint where the error originates from.")]        [DefaultValue(DcauthwebserverErrorOrigins.eoLocal)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DcauthwebserverErrorOrigins ErrorOrigin {
            // Reads the engine's integer and casts it to DcauthwebserverErrorOrigins without
            // validation.
            get	{
                try {
                    return (DcauthwebserverErrorOrigins)(obj.IX());
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            // Writable, but the constructor does not set it, so its starting value is whatever the
            // engine holds.
            set	{
                try {
                    obj.PN((int)value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }

        /// <summary>
        /// The severity of the error that happened.
        /// <para><para><i>Default value</i>: DcauthwebserverErrorSeverities.esWarning</para> <para>This property indicates the severity of the error that happened.</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The severity of the error that happened.")]
        [DefaultValue(DcauthwebserverErrorSeverities.esWarning)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DcauthwebserverErrorSeverities ErrorSeverity {
            // Cast from the engine's integer without validation.
            get	{
                try {
                    return (DcauthwebserverErrorSeverities)(obj.Iv());
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            // Like ErrorOrigin, not set by the constructor.
            set	{
                try {
                    obj.PT((int)value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Reserved.
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Reserved.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool FIPSMode {
            // Read through the engine directly, while the setter goes through the zp cast. The
            // constructor uses that cast call to start the mode off.
            get	{
                try {
                    return obj.d();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    ((zp)obj).d(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the handshake timeout in milliseconds.
        /// <para><para><i>Default value</i>: 20000</para> <para>This parameter sets the period in milliseconds at which the handshake process times out. </para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the handshake timeout in milliseconds.")]
        [DefaultValue(20000)]
        [Browsable(true)]
        public int HandshakeTimeout {
            // Milliseconds; the constructor sets 20000. No bounds check happens here.
            get	{
                try {
                    return obj.Iy();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Py(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// The host to bind the listening port to.
        /// <para><para><i>Default value</i>: ""</para> <para>This property indicates the host name or address that the listening socket created by the <see cref="Start"/> method should be bound to.</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The host to bind the listening port to.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string Host {
            // Bind host for the listener, "" after construction. The remarks tie it to the socket
            // that Start creates.
            get	{
                try {
                    return obj.IT();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Pb(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the KeyID of the pre-shared authentication key.
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the KeyID of the pre-shared authentication key.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string KeyId {
            // Identifier of the pre-shared authentication key, "" after construction.
            get	{
                try {
                    return obj.DB();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.H(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// The pre-shared authentication key.
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The pre-shared authentication key.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string KeySecret {
            // Returned as a plain string, "" after construction. FireKeySecretNeeded offers
            // handlers a separate way to supply a secret per key ID.
            get	{
                try {
                    return obj.DN();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.l(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }

        /// <summary>
        /// Specifies the policies to use when processing requests.
        /// <para><para><i>Default value</i>: 0</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the policies to use when processing requests.")]
        [DefaultValue(0)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Policies {
            // Not set by the constructor, unlike most neighbouring properties, so its starting
            // value comes from the engine.
            get	{
                try {
                    return obj.DA();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.VR(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the port number to listen for connections on.
        /// <para><para><i>Default value</i>: 80</para> <para>This property determines the local TCP port the emulator is listening on.</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the port number to listen for connections on.")]
        [DefaultValue(80)]
        [Browsable(true)]
        public int Port {
            // Listening port, 80 after construction. BoundPort reports the port actually bound.
            get	{
                try {
                    return obj.Ih();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Pm(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the lower limit of the listening port range for incoming connections.
        /// <para><para><i>Default value</i>: 0</para> <para>This property specifies the low boundary of the local port interval that should be utilized by the component. To be used, this property must be set in conjunction with the <see cref="PortRangeTo"/> property.</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the lower limit of the listening port range for incoming connections.")]
        [DefaultValue(0)]
        [Browsable(true)]
        public int PortRangeFrom {
            // Lower end of the dynamic port range, 0 after construction. The remarks say it is
            // only used together with PortRangeTo.
            get	{
                try {
                    return obj.ID();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Po(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the upper limit of the listening port range for incoming connections.
        /// <para><para><i>Default value</i>: 0</para> <para>This property specifies the high boundary of the local port interval that should be utilized by the component. To be used, this property must be set in conjunction with the <see cref="PortRangeFrom"/> property.</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the upper limit of the listening port range for incoming connections.")]
        [DefaultValue(0)]
        [Browsable(true)]
        public int PortRangeTo {
            // Upper end of the range, 0 after construction.
            get	{
                try {
                    return obj.IB();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Ph(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the default session timeout value in milliseconds.
        /// <para><para><i>Default value</i>: 360000</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the default session timeout value in milliseconds.")]
        [DefaultValue(360000)]
        [Browsable(true)]
        public int SessionTimeout {
            // Milliseconds; 360000 after construction, which is 6 minutes.
            get	{
                try {
                    return obj.Iu();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.PU(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// The signing service endpoint.
        /// <para><para><i>Default value</i>: "/sign"</para> <para>This property specifies the endpoint of the signing service. It should be set prior to <see cref="Start"/> method invocation.</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The signing service endpoint.")]
        [DefaultValue("/sign")]
        [Browsable(true)]
        public string SignEndpoint {
            // "/sign" after construction. The remarks say it should be set before Start.
            get	{
                try {
                    return obj.Is();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Ps(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the signing certificate residing in an alternative location.
        /// <para><para><i>Default value</i>: ""</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the signing certificate residing in an alternative location.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string StorageId {
            // "" after construction. Forwarded to the engine without checks.
            get	{
                try {
                    return obj.DX();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.p(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// The address of the timestamping server.
        /// <para><para><i>Default value</i>: ""</para> <para>This optional parameter contains the address of the timestamping server. </para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("The address of the timestamping server.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string TimestampServer {
            // "" after construction, meaning no server is configured. FireTimestampRequest passes
            // the server address to handlers as TSA.
            get	{
                try {
                    return obj.Dm();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.VI(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        /// <summary>
        /// Specifies the web site name to use in the certificate.
        /// <para><para><i>Default value</i>: "SecureBlackbox"</para></para>
        /// </summary>
        [Category("DCAuthWebServer")]
        [Description("Specifies the web site name to use in the certificate.")]
        [DefaultValue("SecureBlackbox")]
        [Browsable(true)]
        public string WebsiteName {
            // "SecureBlackbox" after construction.
            get	{
                try {
                    return obj.Im();
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
            set	{
                try {
                    obj.Pl(value);
                }
                    catch (zi _ex) {
                        throw new SecureBlackboxDcauthwebserverException(_ex);
                    }
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// This method returns the values of run-time settings.
        /// </summary>
        public string Config(string configurationString) {	
            // Guard shared by every method in this region. If the constructor did not set
            // rtk_pass, the first call passes rtk, possibly null, to f.L once and sets the flag so
            // later calls skip it. Both LicenseManager branches of the constructor leave the flag
            // false, so on those paths the first public method call triggers it.
            if (!rtk_pass) {
                f.L(998, typeof(Dcauthwebserver), rtk); 
                rtk_pass = true;
            }
            // "NodeID" is answered by r.A without the engine and outside the try block, so its
            // exceptions are not converted. The comparison is exact and case-sensitive.
            if (configurationString == "NodeID") {
                return r.A();
            }
            try {
                // Every other key goes to the engine through the zp cast, and zi failures become
                // SecureBlackboxDcauthwebserverException.
                return ((zp)this.obj).S(configurationString);
            }
            catch (zi _ex){
                throw new SecureBlackboxDcauthwebserverException(_ex);
            };
        }

        /// <summary>
        /// Processes custom actions.
        /// </summary>
        public string DoAction(string actionID, string actionParams) {
            // Same one-time guard as Config. The action ID and parameters go to the engine
            // unchanged, and its result string is returned as is.
            if (!rtk_pass) {
                f.L(998, typeof(Dcauthwebserver), rtk);
                rtk_pass = true;
            }
            try {
                return this.obj.kA(actionID, actionParams);
            }
            catch (zi _ex) {
                throw new SecureBlackboxDcauthwebserverException(_ex);
            }
        }

        /// <summary>
        /// Terminates a client connection.
        /// <para>The method is used to forcibly terminate a connection with the specified client, identified by its connection ID. The <i>forced</i> parameter specifies whether the connection should be aborted immediately.</para>
        /// </summary>
        public void DropClient(long connectionId, bool forced) {
            // Same guard. The connection ID and forced flag go to the engine; an unknown ID is for
            // the engine to report, and any zi failure surfaces as
            // SecureBlackboxDcauthwebserverException.
            if (!rtk_pass) {
                f.L(998, typeof(Dcauthwebserver), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.i(connectionId, forced);
            }
            catch (zi _ex) {
                throw new SecureBlackboxDcauthwebserverException(_ex);
            }
        }

        /// <summary>
        /// Reports clients connected to the server.
        /// <para>When invoked, this method returns a list of current client connections via the return value.</para>
        /// </summary>
        public string ListClients() {
            // Same guard. Returns the engine's string as is; this method does no parsing.
            if (!rtk_pass) {
                f.L(998, typeof(Dcauthwebserver), rtk);
                rtk_pass = true;
            }
            try {
                return this.obj.DD();
            }
            catch (zi _ex) {
                throw new SecureBlackboxDcauthwebserverException(_ex);
            }
        }

        /// <summary>
        /// Memorizes the client credentials.
        /// <para>This method allows to pin the identity of the connected client. The client is identified by its connection ID, which is provided in the <i>ConnectionId</i> parameter. Call this method after a succesful handshake with the client has been performed to memorize the client for making future client authorization decisions. </para>
        /// </summary>
        public void PinClient(long connectionId) {
            // Same guard. The remarks say to call it after a successful handshake; PinnedClient
            // and PinnedClientChain then expose the pinned client.
            if (!rtk_pass) {
                f.L(998, typeof(Dcauthwebserver), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.PG(connectionId);
            }
            catch (zi _ex) {
                throw new SecureBlackboxDcauthwebserverException(_ex);
            }
        }

        /// <summary>
        /// Launches the server.
        /// <para>This method launches the server and lets it start handling incoming clients. Properties and events may be configured freely prior to this call.</para>
        /// </summary>
        public void Start() {
            // Same guard, so starting the server is one of the calls that can trigger the first
            // f.L call. Properties and event handlers should be in place before this.
            if (!rtk_pass) {
                f.L(998, typeof(Dcauthwebserver), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.DL();
            }
            catch (zi _ex) {
                throw new SecureBlackboxDcauthwebserverException(_ex);
            }
        }

        /// <summary>
        /// Stops the server.
        /// <para>This method lets the caller stop the service emulator at an arbitrary moment.</para>
        /// </summary>
        public void Stop() {
            // Same guard. zi failures from the engine become
            // SecureBlackboxDcauthwebserverException.
            if (!rtk_pass) {
                f.L(998, typeof(Dcauthwebserver), rtk);
                rtk_pass = true;
            }
            try {
                this.obj.DI();
            }
            catch (zi _ex) {
                throw new SecureBlackboxDcauthwebserverException(_ex);
            }
        }
        #endregion

        /// <summary>
        /// Every handler type takes this component as sender and an args object created fresh for
        /// each Fire call. Where an event returns values, the handler writes them into the args and
        /// the Fire method copies them back.
        /// </summary>
        public delegate void OnAcceptHandler(object sender, DcauthwebserverAcceptEventArgs e);
        public delegate void OnAuthAttemptHandler(object sender, DcauthwebserverAuthAttemptEventArgs e);
        public delegate void OnConnectHandler(object sender, DcauthwebserverConnectEventArgs e);
        public delegate void OnCustomParametersReceivedHandler(object sender, DcauthwebserverCustomParametersReceivedEventArgs e);
        public delegate void OnDisconnectHandler(object sender, DcauthwebserverDisconnectEventArgs e);
        public delegate void OnErrorHandler(object sender, DcauthwebserverErrorEventArgs e);
        public delegate void OnExternalSignHandler(object sender, DcauthwebserverExternalSignEventArgs e);
        public delegate void OnKeySecretNeededHandler(object sender, DcauthwebserverKeySecretNeededEventArgs e);
        public delegate void OnLogHandler(object sender, DcauthwebserverLogEventArgs e);
        public delegate void OnNotificationHandler(object sender, DcauthwebserverNotificationEventArgs e);
        public delegate void OnParameterReceivedHandler(object sender, DcauthwebserverParameterReceivedEventArgs e);
        public delegate void OnPasswordNeededHandler(object sender, DcauthwebserverPasswordNeededEventArgs e);
        public delegate void OnReadOptionHandler(object sender, DcauthwebserverReadOptionEventArgs e);
        public delegate void OnSelectCertHandler(object sender, DcauthwebserverSelectCertEventArgs e);
        public delegate void OnSignRequestCompletedHandler(object sender, DcauthwebserverSignRequestCompletedEventArgs e);
        public delegate void OnSignRequestHandler(object sender, DcauthwebserverSignRequestEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, DcauthwebserverSupercoreInterceptEventArgs e);
        public delegate void OnTLSCertValidateHandler(object sender, DcauthwebserverTLSCertValidateEventArgs e);
        public delegate void OnTLSEstablishedHandler(object sender, DcauthwebserverTLSEstablishedEventArgs e);
        public delegate void OnTLSHandshakeHandler(object sender, DcauthwebserverTLSHandshakeEventArgs e);
        public delegate void OnTLSPSKHandler(object sender, DcauthwebserverTLSPSKEventArgs e);
        public delegate void OnTLSShutdownHandler(object sender, DcauthwebserverTLSShutdownEventArgs e);
        public delegate void OnTimestampRequestHandler(object sender, DcauthwebserverTimestampRequestEventArgs e);
        public delegate void OnWriteOptionHandler(object sender, DcauthwebserverWriteOptionEventArgs e);
    }
}
