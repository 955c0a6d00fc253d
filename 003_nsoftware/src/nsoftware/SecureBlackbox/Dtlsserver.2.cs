/*
 * Exposes a DTLS server as a component that forwards all real work to one internal engine object
 * of type sbx220w.aO. The constructor creates that engine with this instance and a private lock
 * object, sets default listening values, and then takes one of three license paths, recording in
 * rtk_pass whether a key has already been handled. Properties and public methods call the engine
 * and turn each sbx220w.zi into a SecureBlackbox exception, and every method first checks
 * rtk_pass. The public Fire methods build event arguments and run the matching handler,
 * marshalling through InvokeThrough when needed. Values a handler may change come back to the
 * caller through single-element arrays.
 */
using System;
using System.ComponentModel;
using System.Runtime;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


using sbx220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The SecureBlackbox Dtlsserver component.
    /// </summary>
    /// <remarks>
    /// <para>Dtlsserver implements a datagram-oriented (UDP-based) TLS server, allowing multiple concurrent clients.</para>
    /// <para>The server operates asynchronously, with an event-driven model: as clients connect, negotiate, send and receive data, and disconnect, the corresponding events are raised.</para>
    /// </remarks>
    [LicenseProviderAttribute(typeof(DtlsserverExtraValues))]
    [DefaultEvent("OnTLSShutdown")]
    public class Dtlsserver : System.ComponentModel.Component, sbx220w.ac, sbx220w.za, System.IDisposable {
        /// <summary>
        /// Engine instance behind every property and method. It is created in the constructor with
        /// this component and syncObj. Each getter, setter and method reads it without a null
        /// check.
        /// </summary>
        private sbx220w.aO obj;
        /// <summary>
        /// Static, so all instances share one key object. LicenseManager.UnlockContext accepts only
        /// the same object that was passed to LockContext, so both calls in the constructor use
        /// this field.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Created in the constructor and handed to the engine. Fire methods lock it while they
        /// wait for a handler that was marshalled to the InvokeThrough control.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key. It stays null until it is given to the constructor, set through
        /// RuntimeLicense, or fetched by the RuntimeLicense getter. It is also what the methods
        /// pass to f.L when rtk_pass is false.
        /// </summary>
        private string rtk = null;
        /// <summary>
        /// Holds the License returned by LicenseManager.Validate on the design-time path only.
        /// MyDispose disposes it.
        /// </summary>
        private License lob = null;

        /// <summary>
        /// Static and not assigned anywhere in this class, so it stays null unless reflection or
        /// other code sets it.
        /// </summary>
        private static object httpCtx = null;


        /// <summary>
        /// Always returns null. GetHttpContext falls back to it when httpCtx is null.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Returns httpCtx when it is non-null, otherwise the base value. Any exception gives null,
        /// so the constructor's runtime-context branch is taken only when this yields a non-null
        /// object.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        // Overloaded constructors.
        public Dtlsserver() : this((IContainer)null, (string)null) { }
        /// <summary>
        /// Same as the main constructor with no container. A non-null rtk selects the explicit-key
        /// license path.
        /// </summary>
        public Dtlsserver(string rtk) : this((IContainer)null, rtk) { }
        /// <summary>
        /// Registers with the container but leaves rtk null, so licensing falls to the
        /// context-based paths.
        /// </summary>
        public Dtlsserver(IContainer container) : this(container, (string)null) { }
        /// <summary>
        /// True once a license step has been done for this instance. While it is false, the first
        /// public method call does the f.L step itself and then sets this field.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Order matters here: container registration comes first, then sbx220w.c.L(), then engine
        /// creation and defaults, and only then licensing. This way the engine already exists if
        /// license validation touches the component.
        /// </summary>
        public Dtlsserver(IContainer container, string rtk) {
            // Once added, disposing the container disposes this component, which reaches MyDispose
            // through Dispose(bool).
            if (container != null) {
                container.Add(this);
            }
            sbx220w.c.L();
            // An sbx220w.zi thrown while the engine is built or configured is caught and
            // discarded, and construction goes on to licensing. If the throw comes from the aO
            // constructor itself, obj stays null.
            try {
                syncObj = new object();
                obj = new sbx220w.aO(this, syncObj);
                ((sbx220w.zp)this.obj).d(false);
                // These four calls use the same engine setters as Host, Port, PortRangeFrom,
                // PortRangeTo and WebsiteName. They give the values "", 80, 0, 0 and
                // "SecureBlackbox", which match each property's DefaultValue attribute so the
                // designer serialises nothing for untouched properties.
                this.obj.W("");
                this.obj.x(80);
                this.obj.p(0);
                this.obj.C(0);
                this.obj.V("SecureBlackbox");
            } catch (sbx220w.zi) {
            }

            // When sbx220w.Qyy.H() returns true, all license work is skipped. rtk_pass becomes
            // true, so no later method call runs f.L.
            if (sbx220w.Qyy.H()) {
                rtk_pass = true;
            }
            else {
                // Explicit-key path. The key is stored, passed to f.L together with 861 and this
                // type, and then to sbx220w.c.A. rtk_pass is set between those two calls, so a
                // throw from f.L leaves rtk_pass false and escapes the constructor.
                if (rtk != null) {
                    this.rtk = rtk;
                    f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk);
                    rtk_pass = true;
                    sbx220w.c.A(rtk);
                } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    /* For runtime control instantiation, we must use a licensecontext that has the runtime key. */
                    lock (typeof(LicenseManager)) {
                        // The previous context is saved so that the finally block can put it back
                        // whether Validate succeeds or throws.
                        LicenseContext oldContext = LicenseManager.CurrentContext;
                        try {
                            // For the duration of this validation, LicenseManager uses an instance
                            // of O as its license context.
                            LicenseManager.CurrentContext = new O();
                            // Locks the context with the shared static key, which stops other code
                            // from replacing CurrentContext until the matching unlock.
                            LicenseManager.LockContext(licenseManagerLock);
                            // Any exception from this validation is swallowed and the returned
                            // License is dropped, so construction never fails on this path.
                            // rtk_pass also stays false, so the first method call still runs f.L
                            // with whatever rtk holds, usually null.
                            LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Dtlsserver), this);
                        }
                        catch (Exception) {
                        }
                        finally {
                            // Unlock must come before the restore. LicenseManager refuses to
                            // change CurrentContext while the context is locked, so reversing
                            // these two lines would make the restore throw inside finally.
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = oldContext;
                        }
                    }
                } else {
                    /* In design mode, LicenseManager.CurrentContext.UsageMode will be LicenseUsageMode.Designtime, so
                     * the license validation will depend on the presence of a development license on the machine. */
                    lob = LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Dtlsserver), this);
                }
            }
        }

        /// <summary>
        /// Called from Dispose(bool). lob is nulled after disposal so a second call skips it. obj
        /// is not nulled, so each call reaches obj.Dispose again, and a null obj is skipped.
        /// </summary>
        private void MyDispose() {
            if (lob != null) { lob.Dispose(); lob = null; }
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// Reading can trigger a key lookup and an sbx220w.c.A call as a side effect. Writing "-"
        /// clears the key, and writing null or "" is ignored.
        /// </summary>
        [DefaultValue("")]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("DTLSServer")]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            get {
                // A cached non-empty key is returned with no further calls, so f.S runs at most
                // until it first produces a non-empty value.
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                } else // rtk is null or its length is zero
                {
                    try {
                        // cret is passed by reference to f.S and not read afterwards. If f.S
                        // throws, the exception is discarded and rtk keeps its previous null or
                        // empty value.
                        int cret = 0;
                        rtk = f.S(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), ref cret);
                    }
                    catch (Exception) {
                    }
                    // Only a non-empty key reaches sbx220w.c.A, so a failed lookup does not reset
                    // anything in the engine.
                    if (!String.IsNullOrEmpty(rtk)) {
                        sbx220w.c.A(rtk);
                    }
                    // The getter never returns null. A missing key is reported as "".
                    return rtk == null ? "" : rtk;
                }
            }
            set {
                // "-" is the clearing value: rtk becomes null and c.A receives "". A later read
                // then runs the f.S lookup again.
                if (value == "-") {
                    rtk = null;
                    sbx220w.c.A("");
                } else if (value != null && value.Length > 0) {
                    rtk = value;
                    sbx220w.c.A(rtk);
                }
            }

        }

        /// <summary>
        /// base.Dispose runs in finally, so component and container cleanup still happens if
        /// disposing the license or engine throws. The exception still propagates afterwards.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                this.MyDispose();
            }
            finally { 
                base.Dispose(disposing);
            }
        }


        /// <summary>
        /// The getter returns a fixed build string and the setter discards its value. The property
        /// exists for the designer's About editor, and its DefaultValue differs from what the
        /// getter returns.
        /// </summary>
        [Editor(typeof(AboutDtlsserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
        public string About {
            get { return "SecureBlackbox 2022 [Build 8874]"; }
            set { }
        }
        //###########################################################################
        // EVENT HANDLER EVENT DEFINITIONS
        //###########################################################################

        /// <summary>Allows to work with underlying SBB component.</summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        /// <summary>
        /// Delegate for OnSupercoreIntercept. FireSupercoreIntercept passes the operation id, an id
        /// string and a raw object in the event arguments, and nothing is copied back.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, DtlsserverSupercoreInterceptEventArgs e);
        /// <summary>Reports an incoming connection.</summary>
        [Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;
        /// <summary>
        /// Delegate for OnAccept. Its arguments carry an Accept flag that FireAccept copies back to
        /// the caller after the handler runs.
        /// </summary>
        public delegate void OnAcceptHandler(object sender, DtlsserverAcceptEventArgs e);
        /// <summary>Supplies a data chunk received from a client.</summary>
        [Description("Supplies a data chunk received from a client.")]
        public event OnDataHandler OnData;
        public delegate void OnDataHandler(object sender, DtlsserverDataEventArgs e);
        /// <summary>Information about errors during data delivery.</summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        /// <summary>
        /// OnError is raised both by FireError and directly by every other Fire method when that
        /// method's handler throws.
        /// </summary>
        public delegate void OnErrorHandler(object sender, DtlsserverErrorEventArgs e);
        /// <summary>Handles remote or external signing initiated by the server protocol.</summary>
        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;
        /// <summary>
        /// Delegate for OnExternalSign. SignedData in its arguments is both input and output for
        /// FireExternalSign.
        /// </summary>
        public delegate void OnExternalSignHandler(object sender, DtlsserverExternalSignEventArgs e);
        /// <summary>This event notifies the application about an underlying control flow event.</summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnNotificationHandler(object sender, DtlsserverNotificationEventArgs e);
        /// <summary>Supplies a plain data chunk received from a client.</summary>
        [Description("Supplies a plain data chunk received from a client.")]
        public event OnPlainDataHandler OnPlainData;
        public delegate void OnPlainDataHandler(object sender, DtlsserverPlainDataEventArgs e);
        /// <summary>Fires when a client certificate needs to be validated.</summary>
        [Description("Fires when a client certificate needs to be validated.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;
        /// <summary>
        /// Delegate for OnTLSCertValidate. As with OnAccept, the handler's final Accept value is
        /// returned to the caller.
        /// </summary>
        public delegate void OnTLSCertValidateHandler(object sender, DtlsserverTLSCertValidateEventArgs e);
        /// <summary>Reports the setup of a TLS session.</summary>
        [Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;
        public delegate void OnTLSEstablishedHandler(object sender, DtlsserverTLSEstablishedEventArgs e);
        /// <summary>Fires when a newly established client connection initiates a TLS handshake.</summary>
        [Description("Fires when a newly established client connection initiates a TLS handshake.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;
        /// <summary>
        /// Delegate for OnTLSHandshake. Its Abort value is copied back into the caller's array.
        /// </summary>
        public delegate void OnTLSHandshakeHandler(object sender, DtlsserverTLSHandshakeEventArgs e);
        /// <summary>Requests a pre-shared key for TLS-PSK.</summary>
        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;
        /// <summary>
        /// Delegate for OnTLSPSK. Both PSK and Ciphersuite are copied back, so a handler can supply
        /// either or both.
        /// </summary>
        public delegate void OnTLSPSKHandler(object sender, DtlsserverTLSPSKEventArgs e);
        /// <summary>Reports closure of a TLS session.</summary>
        [Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;
        public delegate void OnTLSShutdownHandler(object sender, DtlsserverTLSShutdownEventArgs e);

        /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
        public  Control InvokeThrough {
            // When this control is non-null and reports InvokeRequired, each Fire method runs its
            // handler on the control's thread instead of the calling thread.
            get { return invoker; }
            set { invoker = value; }
        }
        
        /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            // Both accessors go straight to the engine, the getter through the sbx220w.zp
            // interface. The syncObj field is not read or replaced here.
            get {return ((sbx220w.zp)obj).O();}
            set {obj.a(value);}
        }

        /// <summary>
        /// Backing field for InvokeThrough. The Fire methods read it directly.
        /// </summary>
        private Control invoker;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            // Only receives the lock target inside the marshalling statement and is not otherwise
            // used.
            object s;
            if (OnSupercoreIntercept != null) {
                DtlsserverSupercoreInterceptEventArgs e = new DtlsserverSupercoreInterceptEventArgs();
                // Charset is taken from the engine at the moment the event fires, so each event
                // reflects the engine's current setting.
                e.Charset = this.obj.IP();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    // When marshalling, this thread holds syncObj and posts the handler with
                    // BeginInvoke. It then repeatedly checks IsCompleted, calling zz.H with
                    // syncObj and 10 between checks, and calls EndInvoke only after completion.
                    // The call is therefore blocking even though BeginInvoke is used.
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnSupercoreIntercept(this, e);
                } catch (Exception ex) {
                    // The handler's exception becomes an sbx220w.zi with code -1 and a message
                    // naming the event. It is not rethrown to the caller of this method.
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    // This OnError call is made directly, not through InvokeThrough. Its arguments
                    // carry only the code and description from z, so ConnectionID keeps its
                    // default.
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    // After any OnError subscribers, the wrapped error is also handed to the
                    // engine.
                    this.obj.f(z);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
            object s;
            if (OnAccept != null) {
                DtlsserverAcceptEventArgs e = new DtlsserverAcceptEventArgs();
                e.Charset = this.obj.IP();
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                // Only element 0 is read, so the array must have at least one element. An empty
                // array throws IndexOutOfRangeException before any handler runs.
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnAccept, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnAccept(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
                // Copy-back runs even when the handler threw, so a change it made before throwing
                // is kept. Example: the caller passes {true}, the handler sets Accept to false,
                // and accept[0] is false afterwards.
                accept[0] = e._Accept;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireData(long connectionID, byte[] buffer) {
            object s;
            if (OnData != null) {
                DtlsserverDataEventArgs e = new DtlsserverDataEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnData, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnData(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, int errorCode, string description) {
            object s;
            if (OnError != null) {
                DtlsserverErrorEventArgs e = new DtlsserverErrorEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnError, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnError(this, e);
                } catch (Exception ex) {
                    // A throwing OnError handler is wrapped and sent only to obj.f. It is not
                    // raised through OnError again, which would call the same failing handler.
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    this.obj.f(z);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            object s;
            if (OnExternalSign != null) {
                DtlsserverExternalSignEventArgs e = new DtlsserverExternalSignEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                // The handler sees any value the caller already placed in signedData[0], so
                // leaving it untouched returns that same value.
                e._SignedData = signedData[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnExternalSign, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnExternalSign(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
                signedData[0] = e._SignedData;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            object s;
            if (OnNotification != null) {
                DtlsserverNotificationEventArgs e = new DtlsserverNotificationEventArgs();
                e.Charset = this.obj.IP();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnNotification, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnNotification(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePlainData(long connectionID, byte[] buffer) {
            object s;
            if (OnPlainData != null) {
                DtlsserverPlainDataEventArgs e = new DtlsserverPlainDataEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnPlainData, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnPlainData(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the PlainData event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(long connectionID, bool[] accept) {
            object s;
            if (OnTLSCertValidate != null) {
                DtlsserverTLSCertValidateEventArgs e = new DtlsserverTLSCertValidateEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnTLSCertValidate, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnTLSCertValidate(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
                accept[0] = e._Accept;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
            object s;
            if (OnTLSEstablished != null) {
                DtlsserverTLSEstablishedEventArgs e = new DtlsserverTLSEstablishedEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnTLSEstablished, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnTLSEstablished(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
            object s;
            if (OnTLSHandshake != null) {
                DtlsserverTLSHandshakeEventArgs e = new DtlsserverTLSHandshakeEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                e._ServerName = serverName;
                e._Abort = abort[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnTLSHandshake, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnTLSHandshake(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
                abort[0] = e._Abort;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
            object s;
            if (OnTLSPSK != null) {
                DtlsserverTLSPSKEventArgs e = new DtlsserverTLSPSKEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnTLSPSK, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnTLSPSK(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
                // Both copies happen even after a handler exception, in the order PSK first and
                // then ciphersuite.
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
            object s;
            if (OnTLSShutdown != null) {
                DtlsserverTLSShutdownEventArgs e = new DtlsserverTLSShutdownEventArgs();
                e.Charset = this.obj.IP();
                e._ConnectionID = connectionID;
                try {
                    if (invoker != null && invoker.InvokeRequired) { IAsyncResult iar; lock (s = syncObj) { iar = invoker.BeginInvoke(OnTLSShutdown, new object[] {this, e}); while (!iar.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(iar); } }
                    else OnTLSShutdown(this, e);
                } catch (Exception ex) {
                    zi z = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null) {
                        DtlsserverErrorEventArgs ee = new DtlsserverErrorEventArgs();
                        ee._ErrorCode = z.p();
                        ee._Description = z.W();
                        OnError(this, ee);
                    }
                    this.obj.f(z);
                }
            }
        }


        //###########################################################################
        // PROPERTIES
        //###########################################################################


        /// <summary>The credentials needed for performing external signing operations.</summary>
        /// <remarks>
        /// Used to provide data about externally signed objects. Used once <see cref="nsoftware.SecureBlackbox.Dtlsserver.OnExternalSign"/> event arrives.
        /// </remarks>
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Provides access to external signing and DC parameters.")]
        [Category("DTLSServer")]
        [Browsable(true)]
        public ExternalCrypto ExternalCrypto {
            // Each read builds a new ExternalCrypto wrapper around the engine's current object, or
            // returns null if the engine has none. Two reads return different wrapper instances.
            get {
                try {
                    sbx220w.QOQ val = this.obj.Bq();
                    return (val != null) ? new ExternalCrypto(val) : null;
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }
        /// <summary>
        /// By Windows Forms designer convention, a ShouldSerialize method returning false keeps
        /// this property out of generated designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() { return false; }

        /// <summary>Populates the pinned client details.</summary>
        /// <remarks>
        /// Using this property you can access the details of the client pinned with <see cref="nsoftware.SecureBlackbox.Dtlsserver.PinClient"/>.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnlyAttribute(true)]
        [Description("Populates the pinned client details.")]
        [Category("DTLSServer")]
        [Browsable(false)]
        public TLSClientEntry PinnedClient {
            get {
                try {
                    // Wraps whatever client the engine currently holds as pinned. PinClient
                    // changes that client, and a null from the engine gives null.
                    sbx220w.QOv val = this.obj.Bx();
                    return (val != null) ? new TLSClientEntry(val) : null;
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }
        /// <summary>
        /// Keeps PinnedClient out of designer-generated code, like the other ShouldSerialize
        /// methods here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient() { return false; }

        /// <summary>Contains the certificate chain of the pinned client.</summary>
        /// <remarks>
        /// This property contains the certificate chain supplied by the pinned client.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains the certificate chain of the pinned client.")]
        [Category("DTLSServer")]
        [Browsable(false)]
        public CertificateList PinnedClientChain {
            get {
                try {
                    // Built with the arguments true and 0, while ServerCertificates uses false and
                    // 0. On error this getter throws the general SecureBlackboxException, not the
                    // Dtlsserver-specific one.
                    sbx220w.QnT val = this.obj.BE();
                    return (val != null) ? new CertificateList(val, true, 0) : null;
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }


        /// <summary>The server's TLS certificates.</summary>
        /// <remarks>
        /// The server sends the certificate chain specified by this property to the client during the handshake.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The server's TLS certificates.")]
        [Category("DTLSServer")]
        [Browsable(false)]
        public CertificateList ServerCertificates {
            get {
                try {
                    // Each read wraps the engine's current list in a new CertificateList, or
                    // returns null when the engine has none.
                    sbx220w.QnT val = this.obj.Bw();
                    return (val != null) ? new CertificateList(val, false, 0) : null;
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            set {
                try {
                    // The engine receives the list's underlying object, not the wrapper. Assigning
                    // null passes null through.
                    this.obj.Q((value != null) ? ((sbx220w.QnT)value.GetUnderlyingObject()) : null);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }


        /// <summary>Manages network connection settings.</summary>
        /// <remarks>
        /// This property includes high-level network settings, such as timeouts, as well as low-level socket settings.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnlyAttribute(true)]
        [Browsable(true)]
        [Description("Manages network connection settings.")]
        [Category("DTLSServer")]
        public SocketSettings SocketSettings {
            get {
                try {
                    // Read-only at this level. Callers change socket settings through the returned
                    // wrapper, which is rebuilt on every read.
                    sbx220w.Db val = this.obj.BG();
                    return (val != null) ? new SocketSettings(val) : null;
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() { return false; }

        /// <summary>Manages TLS layer settings.</summary>
        /// <remarks>
        /// This property allows to check and tweak the current TLS settings.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnlyAttribute(true)]
        [Browsable(true)]
        [Description("Manages TLS layer settings.")]
        [Category("DTLSServer")]
        public TLSSettings TLSSettings {
            get {
                try {
                    // Like SocketSettings, each read wraps the engine's current object again, and
                    // no setter exists.
                    sbx220w.zQ val = this.obj.BU();
                    return (val != null) ? new TLSSettings(val) : null;
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() { return false; }

        /// <summary>Indicates whether the server is active and is listening to new connections.</summary>
        /// <remarks>
        /// This property reports if the server is currently listening to new connections or not. 
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Indicates whether the server is active and is listening to new connections.")]
        [Category("DTLSServer")]
        [ReadOnlyAttribute(true)]
        [DefaultValue(false)]
        public bool Active {
            get {
                try {
                    // Read-only state from the engine. Start and Stop are the methods in this
                    // class that call into the engine to begin and end listening.
                    return this.obj.BB();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>Indicates the bound listening port.</summary>
        /// <remarks>
        /// When this property returns a non-zero value, the server is listening to new connections on <see cref="nsoftware.SecureBlackbox.Dtlsserver.Host"/>:BoundPort.
        /// </remarks>
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Indicates the bound listening port.")]
        [Category("DTLSServer")]
        [Browsable(false)]
        [DefaultValue(0)]
        public int BoundPort {
            get {
                try {
                    // Reads the port the engine reports as bound. By this property's documentation
                    // it is non-zero while listening, and its default is 0.
                    return this.obj.By();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>Indicates the endpoint where the error originates from.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(DtlsserverErrorOrigins.eoLocal)]
        [Description("Indicates the endpoint where the error originates from.")]
        [Category("DTLSServer")]
        public DtlsserverErrorOrigins ErrorOrigin {
            get {
                try {
                    // The engine's integer is cast to the enum with no range check, so an
                    // undefined number produces an enum value with no named member.
                    return (DtlsserverErrorOrigins)this.obj.Bv();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    // The enum is cast to int and passed straight to the engine, with no
                    // validation here.
                    this.obj.g((int)value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>The severity of the error that happened.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(DtlsserverErrorSeverities.esWarning)]
        [Description("The severity of the error that happened.")]
        [Category("DTLSServer")]
        public DtlsserverErrorSeverities ErrorSeverity {
            get {
                try {
                    // Converted from the engine's integer the same way as ErrorOrigin. Any range
                    // checking is left to the engine.
                    return (DtlsserverErrorSeverities)this.obj.BS();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    this.obj.Y((int)value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>Reserved.</summary>
        /// <remarks>
        /// Leave this property set to false.
        /// </remarks>
        [Category("DTLSServer")]
        [Description("Reserved.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool FIPSMode {
            get {
                try {
                    // Getter and setter both use the engine member named d, and the setter goes
                    // through the sbx220w.zp interface as the constructor does.
                    return this.obj.d();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    ((sbx220w.zp)this.obj).d(value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>The host to bind the listening port to.</summary>
        /// <remarks>
        /// For a server, this configures which of the local network interfaces is to be used to listen for incoming connections on.
        /// </remarks>
        [Description("The host to bind the listening port to.")]
        [Category("DTLSServer")]
        [DefaultValue("")]
        [Browsable(true)]
        public string Host {
            get {
                try {
                    // Starts as "" because the constructor writes it. The getter simply returns
                    // whatever the engine now holds.
                    return this.obj.BC();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    this.obj.W(value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>Specifies the port number to listen for connections on.</summary>
        /// <remarks>
        /// Port specifies the number of the UDP port used to listen for incoming connections.
        /// </remarks>
        [Browsable(true)]
        [Description("Specifies the port number to listen for connections on.")]
        [Category("DTLSServer")]
        [DefaultValue(80)]
        public int Port {
            get {
                try {
                    // Starts as 80 from the constructor. Changes are passed to the engine without
                    // range checks here.
                    return this.obj.BI();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    this.obj.x(value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>Specifies the lower limit of the listening port range for incoming connections.</summary>
        /// <remarks>
        /// The range (inclusive) is specified by PortRangeFrom and <see cref="nsoftware.SecureBlackbox.Dtlsserver.PortRangeTo"/> properties.
        /// </remarks>
        [Browsable(true)]
        [DefaultValue(0)]
        [Description("Specifies the lower limit of the listening port range for incoming connections.")]
        [Category("DTLSServer")]
        public int PortRangeFrom {
            get {
                try {
                    // Lower end of an inclusive range. Both ends start at 0 from the constructor.
                    return this.obj.BT();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    this.obj.p(value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>Specifies the upper limit of the listening port range for incoming connections.</summary>
        /// <remarks>
        /// The range (inclusive) is specified by <see cref="nsoftware.SecureBlackbox.Dtlsserver.PortRangeFrom"/> and PortRangeTo properties.
        /// </remarks>
        [DefaultValue(0)]
        [Description("Specifies the upper limit of the listening port range for incoming connections.")]
        [Category("DTLSServer")]
        [Browsable(true)]
        public int PortRangeTo {
            get {
                try {
                    // Upper end of the same inclusive range. This layer does not compare it with
                    // PortRangeFrom.
                    return this.obj.BM();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    this.obj.C(value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        /// <summary>Specifies the web site name to use in the certificate.</summary>
        [Browsable(true)]
        [Description("Specifies the web site name to use in the certificate.")]
        [DefaultValue("SecureBlackbox")]
        [Category("DTLSServer")]
        public string WebsiteName {
            get {
                try {
                    // Starts as "SecureBlackbox" from the constructor, matching its DefaultValue.
                    return this.obj.BP();
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
            set {
                try {
                    this.obj.V(value);
                }
                catch (sbx220w.zi _ex) {
                    throw new SecureBlackboxDtlsserverException(_ex);
                }
            }
        }

        //###########################################################################
        // METHODS
        //###########################################################################

        public void BroadcastData(long connectionID, byte[] data) {
            // Every public method starts with this step. While rtk_pass is false, f.L receives
            // 861, this type and the current rtk, which may be null, and then the flag is set. If
            // f.L throws, the flag stays false and the next call repeats the step.
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // The engine's Z overload taking a connection id and bytes. Start uses the
                // parameterless Z.
                this.obj.Z(connectionID, data);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public void BroadcastText(long connectionId, string text) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // The engine's BR overload with an id and text. Stop calls the parameterless BR.
                this.obj.BR(connectionId, text);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public string Config(string configurationString) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            // "NodeID" is matched exactly and case-sensitively, after the license step, and
            // answered by r.A() without asking the engine. Any other string, null included, goes
            // to the engine.
            if (configurationString == "NodeID") return r.A();
            try {
                // Configuration strings other than "NodeID" are handled by the engine through the
                // sbx220w.zp interface, and its result is returned unchanged.
                return ((sbx220w.zp)this.obj).S(configurationString);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public string DoAction(string actionID, string actionParams) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Passes the action id and its parameters straight to the engine and returns its
                // string result.
                return this.obj.kA(actionID, actionParams);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public void DropClient(long connectionId, bool forced) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // The forced flag is passed straight through. What it changes about the disconnect
                // is decided by the engine.
                this.obj.M(connectionId, forced);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public void ExportKeyMaterial(long connectionID, string lbl, byte[] context, int len) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // The engine receives the label, context bytes and requested length, and nothing
                // is returned here.
                this.obj.n(connectionID, lbl, context, len);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public string ListClients() {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Returns the engine's string result as-is. This layer does not parse or split it.
                return this.obj.J();
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public void PinClient(long connectionId) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // After this call, PinnedClient and PinnedClientChain read the details of the
                // pinned client from the engine.
                this.obj.H(connectionId);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public void ProcessPlainData(long connectionID, byte[] buffer) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Hands a plain buffer for the given connection to the engine, with no local
                // checks on the id or buffer.
                this.obj.J(connectionID, buffer);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        /// <summary>Sends a data chunk to a client.</summary>
        /// <remarks>
        /// Use <see cref="SendText"/> to send text data.
        /// </remarks>
        public void SendData(long connectionID, byte[] buffer) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // The byte array goes to the engine without a copy being made here.
                this.obj.l(connectionID, buffer);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public bool SendKeepAlive(long connectionId) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Returns the engine's boolean result directly. It uses the single-argument U
                // overload, while SendText uses U with a string.
                return this.obj.U(connectionId);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public void SendPlainData(long connectionID, byte[] buffer) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Sends bytes through the engine's O overload that takes an id and a buffer,
                // separate from the l call used by SendData.
                this.obj.O(connectionID, buffer);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        public void SendText(long connectionId, string text) {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Text is passed as a string. Any encoding to bytes is left to the engine.
                this.obj.U(connectionId, text);
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        /// <summary>Starts the server instance and makes it listen for incoming connections.</summary>
        /// <remarks>
        /// The server listens on the values provided in the <see cref="nsoftware.SecureBlackbox.Dtlsserver.Port"/> and <see cref="nsoftware.SecureBlackbox.Dtlsserver.Host"/> properties.
        /// </remarks>
        public void Start() {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Calls the engine's parameterless Z. Listening values such as Host, Port and the
                // port range must be set before this call to take effect.
                this.obj.Z();
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }

        /// <summary>Stops the server from listening for incoming connections.</summary>
        public void Stop() {
            if (!rtk_pass) { f.L(861, typeof(nsoftware.SecureBlackbox.Dtlsserver), rtk); rtk_pass = true; }
            try {
                // Calls the engine's parameterless BR. Like every method here, it still runs the
                // rtk_pass license step first.
                this.obj.BR();
            }
            catch (sbx220w.zi _ex) {
                throw new SecureBlackboxDtlsserverException(_ex);
            }
        }
    }
}
