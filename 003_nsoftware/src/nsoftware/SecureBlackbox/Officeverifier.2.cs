/*
 * Wraps a signature-verification engine for Office documents as a designer-aware Windows Forms
 * component, with most properties, methods and events forwarding to one engine instance held in
 * obj. The constructor builds that engine around a shared lock object, writes its initial
 * settings, and then takes one of several license paths; each public method in the Methods region
 * repeats a one-time license call if the constructor did not set rtk_pass. Accessors turn the
 * engine's zi exceptions into public exception types. The engine calls back through the public
 * Fire* methods, which copy arguments into event-args objects, raise the event directly or through
 * a UI control, send handler failures to OnError and obj.f, and write changed fields back into
 * one-element arrays.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.IO;
using System.Drawing.Design;
using System.Windows.Forms;
using sbx220w;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// LicenseProviderAttribute names the provider type that the LicenseManager.Validate calls in
	/// the constructor consult for this class. DefaultEvent selects OnTLSShutdown as the event a
	/// designer opens when the component is double-clicked.
	/// </summary>
	[LicenseProviderAttribute(typeof(OfficeverifierExtraValues))]
	[DefaultEvent("OnTLSShutdown")]
	public class Officeverifier : Component, IDisposable, QUJ, xy, xw, za
	{
        /// <summary>
        /// The one engine instance behind this wrapper. The constructor creates it, nearly every
        /// accessor and method forwards to it through its own members or interface casts, and
        /// MyDispose releases it.
        /// </summary>
        private QUv obj;
        /// <summary>
        /// Lock object created in the constructor and handed to the engine. The Fire* methods also
        /// lock it while waiting for a marshalled handler, and pass it to zz.H inside that wait
        /// loop.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime license key. It is set from the constructor argument or the RuntimeLicense
        /// setter, filled lazily by the RuntimeLicense getter, and passed to f.L by the deferred
        /// license call in each public method.
        /// </summary>
        private string rtk;
        /// <summary>
        /// License object returned by LicenseManager.Validate in the constructor's last branch. It
        /// stays null on every other path, and MyDispose disposes and clears it.
        /// </summary>
        private System.ComponentModel.License lob;

        /// <summary>
        /// Base lookup for an HTTP context. It returns null here.
        /// </summary>
        static object GetHttpContextBase() { return null; }
        /// <summary>
        /// Returns httpCtx when it is set, and otherwise the base lookup. Any exception while
        /// reading gives null, so the constructor's branch test cannot throw from here.
        /// </summary>
        static object GetHttpContext() {
            try {
                // A stored static context takes priority over the base lookup.
                if (httpCtx != null)
                    return httpCtx;
                // With httpCtx unset, this yields null and the constructor skips its HTTP-context
                // branch.
                return GetHttpContextBase();
            } catch { return null; }
        }

        /// <summary>
        /// Key object for LicenseManager.LockContext and UnlockContext. Unlocking needs the same
        /// object that locked the context, so both calls use this single static instance.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Static and shared by all instances. Only GetHttpContext reads it here.
        /// </summary>
        private static object httpCtx = null;

		/// <summary>
		/// Designer or code construction with no container and no key, which leads to the
		/// LicenseManager.Validate branch unless Qyy.H() is true.
		/// </summary>
		public Officeverifier()
		: this(null, null)
		{
		}

		/// <summary>
		/// Construction with an explicit runtime key. A non-null key takes the second license
		/// branch, which sets rtk_pass at once.
		/// </summary>
		public Officeverifier(string rtk)
		: this(null, rtk)
		{
		}

		/// <summary>
		/// Construction by a designer-generated container. The container takes ownership and will
		/// dispose this component.
		/// </summary>
		public Officeverifier(System.ComponentModel.IContainer container)
		: this(container, null)
		{
		}

        /// <summary>
        /// Set once a license path has completed. When it is still false, the first call to Close,
        /// Config, DoAction, Open, Revalidate, Unsign or Verify makes the deferred f.L call and
        /// sets it, so later calls skip it.
        /// </summary>
        private bool rtk_pass = false;

		/// <summary>
		/// Builds the engine and applies its defaults first, then licenses. The license branches
		/// are tried in order: the Qyy.H() check, then an explicit key, then an HTTP context at
		/// runtime, and finally a plain LicenseManager.Validate that can throw.
		/// </summary>
		public Officeverifier(System.ComponentModel.IContainer container, string rtk)
		{
			// Adding to the container makes the container's Dispose dispose this component too.
			if (container != null) {
				container.Add(this);
			}
			// Called before any engine object exists.
			c.L();
            try {
                // The lock must exist before the engine, because the engine receives it in its
                // constructor.
                syncObj = new object();
                // The engine gets a back-reference to this wrapper, so it can call the public
                // Fire* methods.
                obj = new QUv(this, syncObj);
                // These setters are the ones the public properties use. Qp is
                // AutoValidateSignatures (true), the zp-cast d is FIPSMode (false), QT is
                // IgnoreChainValidationErrors, b is InputFile, Qc is OfflineMode, Qy is
                // OutputFile, QH is Profile, QJ is RevocationCheck and Qv is ValidationMoment.
                obj.Qp(true);
                ((zp)obj).d(false);
                obj.QT(false);
                obj.b("");
                obj.Qc(false);
                obj.Qy("");
                obj.QH("");
                // RevocationCheck is written as the raw integer 1 here, while its setter casts the
                // enum value to int before calling the same QJ.
                obj.QJ(1);
                obj.Qv("");
            } catch (zi) {}
			// When Qyy.H() is true, no license call is made here and rtk_pass is set, so the
			// methods never make the deferred f.L call.
			if(Qyy.H()) {
				rtk_pass = true;
			} else if(rtk != null) {
				this.rtk = rtk;
				// The constant 812 and this type are passed together with the key. The methods'
				// deferred calls use the same pair.
				f.L(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				// The key also goes to c.A, as the RuntimeLicense getter and setter do whenever
				// they change a non-empty key.
				c.A(rtk);
            } else if (GetHttpContext() != null &&
                System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // HTTP-context path, taken only when a context was found and the LicenseManager
                // reports runtime (not design-time) usage. `taken` records whether the monitor was
                // actually acquired.
                bool taken = false;
                try {
                    // Locking on the LicenseManager type serialises this swap of the process-wide
                    // CurrentContext with other code that uses the same lock. The ref overload
                    // sets taken only on success.
                    System.Threading.Monitor.Enter(typeof(System.ComponentModel.LicenseManager), ref taken);
                    // The original context is kept so it can be restored in the finally, whatever
                    // Validate does.
                    var origCtx = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        // Validation runs under a context of type O instead of the caller's
                        // context.
                        System.ComponentModel.LicenseManager.CurrentContext = new O();
                        // Locking the context stops other code from replacing CurrentContext while
                        // Validate runs.
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        // The returned license is discarded and exceptions are swallowed just
                        // below. This path therefore leaves lob null and rtk_pass false, and the
                        // first method call makes the deferred f.L call.
                        System.ComponentModel.LicenseManager.Validate(typeof(Officeverifier), this);
                    } catch (System.Exception) {
                    } finally {
                        // Unlock comes before restoring the context, because LicenseManager
                        // rejects a CurrentContext assignment while the context is locked.
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        // Puts the caller's license context back, so later Validate calls
                        // elsewhere see it unchanged.
                        System.ComponentModel.LicenseManager.CurrentContext = origCtx;
                    }
                } finally {
                    // Exit only if Enter succeeded. Exiting a monitor this thread does not hold
                    // would throw SynchronizationLockException.
                    if (taken)
                        System.Threading.Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
                }
            } else {
                // Default path. LicenseManager.Validate throws LicenseException when no license is
                // granted, so construction fails there. On success the license is kept in lob, but
                // rtk_pass stays false, so the deferred f.L call still happens on the first method
                // call.
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Officeverifier), this);
            }
        }

        /// <summary>
        /// Releases the license object and then the engine. It is called only from Dispose(bool).
        /// </summary>
        private void MyDispose() {
            // Clearing lob after disposing makes a repeated call skip it.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            // obj is not cleared, so every later Dispose disposes the engine again.
            if (obj != null)
                obj.Dispose();
        }

		#region Public Properties

        /// <summary>
        /// Hidden from the property grid but serialised as content. Reading it can produce a key
        /// even when none was given.
        /// </summary>
        [DefaultValue("")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            // Returns a cached non-empty key at once. Otherwise it asks f.S (with 812 and this
            // type) for one, caches whatever comes back, passes a non-empty result to c.A, and
            // maps null to "". For example, with rtk null and f.S returning "", the result is ""
            // and c.A is not called.
            get { 
                // An empty cached key ("") is not returned here, so f.S is asked again on every
                // read until it yields something.
                if (rtk != null && rtk.Length > 0)
                    return rtk;                
                try {
                    // ssns is passed by reference and then not used.
                    int ssns = 0;
                    // Any exception from f.S is ignored, leaving rtk as it was before the call.
                    rtk = f.S(812, typeof(Officeverifier), ref ssns);
                }
                catch (System.Exception) {}
                // c.A sees only non-empty keys on this path.
                if (!System.String.IsNullOrEmpty(rtk)) {
                    c.A(rtk);
                }                
                // Callers never get null from this getter.
                return rtk == null ? "" : rtk;
            }
            // Setting "-" clears the key and calls c.A with "". Null or "" is ignored, so neither
            // one clears the key. Any other value replaces the key and goes to c.A. rtk_pass is
            // not changed here.
            set {
                // "-" is the only input that clears a stored key.
                if(value == "-") {
                    rtk = null;
                    c.A("");
                } else if(value != null && value.Length > 0) {
                    // The new key is used by later deferred f.L calls, but only if rtk_pass is
                    // still false.
                    rtk = value;
                    c.A(rtk);
                }
            }
        }        

		/// <summary>
		/// Runs MyDispose in a try block, so base.Dispose still runs and removes the component from
		/// its site even when releasing the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Engine and license resources are released before the base component.
			try {
				MyDispose();
			} finally {
				// Runs after MyDispose whether or not it threw.
				base.Dispose(disposing);
			}
		}

        /// <summary>
        /// The Editor attribute attaches a custom designer editor. The getter's build text differs
        /// from the DefaultValue string, so a designer always shows this property as changed.
        /// </summary>
        [Editor(typeof(AboutOfficeverifierTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About {
            // Constant text that does not come from the engine.
            get { return "SecureBlackbox 2022 [Build 8874]"; }
            // The setter discards its value, so the property behaves as read-only while still
            // letting the designer assign it.
            set { }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised through FireSupercoreIntercept. Its arguments pass an operation id, a string id
        /// and an inner engine object to the handler without changes.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Handler signature: this component as sender and the intercept arguments.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, OfficeverifierSupercoreInterceptEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// No subscribers means no args object, no charset lookup and no error reporting.
			if (OnSupercoreIntercept != null) {
				// A new args object is created for each call, so handlers cannot keep state
				// between firings through it.
				OfficeverifierSupercoreInterceptEventArgs e = new OfficeverifierSupercoreInterceptEventArgs();
				// Charset comes from the engine at each firing, so a change in the engine shows up
				// in the next event.
				e.Charset = this.obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// Runs on the calling thread when no control is set, or when the control
					// reports InvokeRequired false (already on its thread, or its handle is not
					// yet created).
					if (invoker == null || !invoker.InvokeRequired)
						OnSupercoreIntercept(this, e);
                    else {
                        // The lock on syncObj is held for the whole round trip to the UI thread,
                        // so other firings that take the same lock wait behind this one.
                        lock(syncObj)
                        {
                            // BeginInvoke queues the handler on the control's thread with this
                            // component and the args as arguments.
                            IAsyncResult iar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            // EndInvoke rethrows an exception thrown by the handler on the UI
                            // thread, so it reaches the catch below like a direct call would.
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					// The handler's exception is wrapped with -1 as the error code and the event
					// name added to its message.
					zi zie = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "+ex.Message);
					// OnError is raised directly on the current thread, not through InvokeThrough.
					// An exception from that handler escapes this method without reaching obj.f.
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					// The engine receives the wrapped error whether or not OnError has
					// subscribers.
					obj.f(zie);
				}
			}
		}

		#endregion

		#region Public Properties

        /// <summary>
        /// When set, event handlers run on this control's thread. Null means handlers run on
        /// whichever thread fires them.
        /// </summary>
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
        public Control InvokeThrough
        {
            // Returns the stored control itself.
            get {
                return invoker;
            }
            // Takes effect from the next firing. Null switches back to direct calls.
            set {
                invoker = value;
            }
        }

        /// <summary>
        /// Backing field for InvokeThrough. Every Fire* method reads it.
        /// </summary>
        private Control invoker;

        /// <summary>
        /// Hidden from the designer. The value lives in the engine: it is read through the zp
        /// view's O and written through its a, not through the private syncObj field.
        /// </summary>
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            // The cast picks the zp interface members, because the engine also has other members
            // with these short names.
            get { return ((zp)obj).O(); }
            set { ((zp)obj).a(value); }
        }

		#endregion

		#region Public Properties

        /// <summary>
        /// Read-write certificate list. Each get builds a new CertificateList wrapper over the
        /// engine's collection, and each set hands the engine the underlying collection of the
        /// given list, or null.
        /// </summary>
        [Browsable(false)]
        [Description("The certificates that must be rejected as trust anchors.")]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList BlockedCertificates {
            get {
                try {
                    // An engine zi becomes the general SecureBlackboxException for collection
                    // properties, while scalar properties use the component-specific exception
                    // type.
                    QnT coll = obj.iP();
                    // The second argument is true exactly for the getter-only lists in this file
                    // and false for lists that have setters.
                    return coll != null ? new CertificateList(coll, false, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    // A null value is passed to the engine as null. A non-null value has its
                    // underlying object cast to the engine's collection type.
                    obj.QG(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Getter-only list filled by the engine from the processed signature. Its wrapper is built
        /// with true as the second argument, like the other read-only lists.
        /// </summary>
        [Description("A collection of certificates included in the electronic signature.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList Certificates {
            get {
                try {
                    // Null from the engine gives a null property value, not an empty list.
                    QnT coll = obj.ih();
                    return coll != null ? new CertificateList(coll, true, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Getter-only revocation-list collection, built with the read-only flag set to true.
        /// </summary>
        [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CRLList CRLs {
            get {
                try {
                    Qnv coll = obj.ik();
                    return coll != null ? new CRLList(coll, true, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Read-write list. Assigning a list replaces the engine's collection through QO, and null
        /// is forwarded unchanged.
        /// </summary>
        [Description("Additional certificates for chain validation.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList KnownCertificates {
            get {
                try {
                    QnT coll = obj.ii();
                    return coll != null ? new CertificateList(coll, false, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.QO(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Read-write CRL list. It follows the same get and set pattern as KnownCertificates, with
        /// the engine members iV and Qw.
        /// </summary>
        [Description("Additional CRLs for chain validation.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CRLList KnownCRLs {
            get {
                try {
                    Qnv coll = obj.iV();
                    return coll != null ? new CRLList(coll, false, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.Qw(value != null ? (Qnv)value.GetUnderlyingObject() : null);
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Read-write OCSP list, forwarded through iR and Qr.
        /// </summary>
        [Description("Additional OCSP responses for chain validation.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OCSPResponseList KnownOCSPs {
            get {
                try {
                    QnH coll = obj.iR();
                    return coll != null ? new OCSPResponseList(coll, false, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.Qr(value != null ? (QnH)value.GetUnderlyingObject() : null);
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Getter-only OCSP list. Its wrapper uses the read-only flag true.
        /// </summary>
        [Description("A collection of OCSP responses embedded into the signature.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public OCSPResponseList OCSPs {
            get {
                try {
                    QnH coll = obj.@in();
                    return coll != null ? new OCSPResponseList(coll, true, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Marked read-only in the grid. The returned wrapper is the way to edit the engine's proxy
        /// settings, and engine errors use the component-specific exception.
        /// </summary>
        [Description("The proxy server settings.")]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        public ProxySettings Proxy {
            get {
                try {
                    Dv coll = obj.im();
                    // Each read returns a new ProxySettings wrapper over the engine's settings
                    // object.
                    return coll != null ? new ProxySettings(coll) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// The Windows Forms designer finds ShouldSerializeProxy by naming convention.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
            // Returning false stops designer code from being generated for Proxy despite its
            // Content visibility.
            return false;
        }

        /// <summary>
        /// Getter-only list of signatures that the engine found, built over the engine collection
        /// from p().
        /// </summary>
        [Description("All signatures found in the Office document.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public OfficeSignatureList Signatures {
            get {
                try {
                    QUG coll = obj.p();
                    return coll != null ? new OfficeSignatureList(coll, true, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Getter-only list of signed parts, built over the engine collection from E().
        /// </summary>
        [Description("All signed parts or entries found in the Office signatures.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public OfficeSignedPartList SignedParts {
            get {
                try {
                    QUr coll = obj.E();
                    return coll != null ? new OfficeSignedPartList(coll, true, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Read-only settings wrapper. Designer serialisation is disabled by
        /// ShouldSerializeSocketSettings below.
        /// </summary>
        [Description("Manages network connection settings.")]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        public SocketSettings SocketSettings {
            get {
                try {
                    Db coll = obj.iB();
                    return coll != null ? new SocketSettings(coll) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// False keeps the designer from serialising SocketSettings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }

        [Description("Contains a collection of timestamps for the processed document.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TimestampInfoList Timestamps {
            get {
                try {
                    @in coll = obj.iE();
                    return coll != null ? new TimestampInfoList(coll, true, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [Description("The TLS client certificate chain.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TLSClientChain {
            get {
                try {
                    QnT coll = obj.@is();
                    return coll != null ? new CertificateList(coll, false, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.QK(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Getter-only chain that the engine fills, built with the read-only flag true.
        /// </summary>
        [Description("The TLS server's certificate chain.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList TLSServerChain {
            get {
                try {
                    QnT coll = obj.iQ();
                    return coll != null ? new CertificateList(coll, true, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Read-only settings wrapper over the engine's zQ object. ShouldSerializeTLSSettings below
        /// turns off its designer serialisation.
        /// </summary>
        [Description("Manages TLS layer settings.")]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        public TLSSettings TLSSettings {
            get {
                try {
                    zQ coll = obj.iC();
                    return coll != null ? new TLSSettings(coll) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// False keeps the designer from serialising TLSSettings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }

        [Description("A list of trusted certificates for chain validation.")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TrustedCertificates {
            get {
                try {
                    QnT coll = obj.@if();
                    return coll != null ? new CertificateList(coll, false, 0) : null;
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.Qn(value != null ? (QnT)value.GetUnderlyingObject() : null);
                }
                catch (zi e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Read-only value computed by the engine, reported through iu. Errors use the
        /// component-specific exception.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [Description("The cumulative validity of all signatures.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public bool AllSignaturesValid
        {
            get
            {
                try
                {
                    return obj.iu();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to Qp, the same setter the constructor calls with true, so the engine's
        /// starting value matches DefaultValue(true).
        /// </summary>
        [DefaultValue(true)]
        [Category("OfficeVerifier")]
        [Description("Specifies whether component should validate any present signatures when the document is opened.")]
        [Browsable(true)]
        public bool AutoValidateSignatures
        {
            get
            {
                try
                {
                    return obj.iL();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    // The new value is handed to the engine and not stored in this wrapper.
                    obj.Qp(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Read-only. The engine returns an integer that is cast to the enum.
        /// </summary>
        [DefaultValue(OfficeverifierDocumentFormats.odfUnknown)]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [Description("Defines the format of the Office document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public OfficeverifierDocumentFormats DocumentFormat
        {
            get
            {
                try
                {
                    // The cast does not check the value, so an integer with no matching member
                    // comes back as an unnamed enum value.
                    return ((OfficeverifierDocumentFormats)obj.H());
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Read-only string, read through the engine's QUf interface.
        /// </summary>
        [DefaultValue("")]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [Description("Defines the type of the Office document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public string DocumentType
        {
            get
            {
                try
                {
                    // The cast selects the QUf member l(), which is different from the engine's
                    // own l() that Verify calls.
                    return ((QUf)obj).l();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Reads through obj.d() and writes through the zp interface's d(bool), the same setter the
        /// constructor uses with false.
        /// </summary>
        [DefaultValue(false)]
        [Category("OfficeVerifier")]
        [Description("Reserved.")]
        [Browsable(true)]
        public bool FIPSMode
        {
            get
            {
                try
                {
                    // The parameterless d on the engine returns the current flag.
                    return obj.d();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    ((zp)obj).d(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to iO and QT. The constructor sets it to false.
        /// </summary>
        [DefaultValue(false)]
        [Category("OfficeVerifier")]
        [Description("Makes the component tolerant to chain validation errors.")]
        [Browsable(true)]
        public bool IgnoreChainValidationErrors
        {
            get
            {
                try
                {
                    return obj.iO();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    obj.QT(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Input given as bytes. The setter stores a copy of the array, so changing the caller's
        /// array later does not change what the engine has.
        /// </summary>
        [Category("OfficeVerifier")]
        [Description("Use this property to pass the input to component in the byte array form.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] InputBytes
        {
            get
            {
                try
                {
                    // The getter reads through the xr interface, whose O differs from the zp
                    // interface's O used by SyncRoot.
                    return ((xr)obj).O();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    // Null is passed on as null. Any other array is cloned first.
                    obj.x(value != null ? (byte[])value.Clone() : null);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to C and b. The constructor writes "" through b.
        /// </summary>
        [DefaultValue("")]
        [Category("OfficeVerifier")]
        [Description("The path to the signed office document.")]
        [Browsable(true)]
        public string InputFile
        {
            get
            {
                try
                {
                    return obj.C();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    // Passes the value to the engine unchanged, with no null or empty check here.
                    obj.b(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to Q and i. The wrapper neither opens nor closes the stream.
        /// </summary>
        [DefaultValue(null)]
        [Category("OfficeVerifier")]
        [Description("The stream containing the signed document.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stream InputStream
        {
            get
            {
                try
                {
                    return obj.Q();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    obj.i(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to iw and Qc. The constructor starts it at false.
        /// </summary>
        [DefaultValue(false)]
        [Category("OfficeVerifier")]
        [Description("Switches the component to the offline mode.")]
        [Browsable(true)]
        public bool OfflineMode
        {
            get
            {
                try
                {
                    return obj.iw();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    obj.Qc(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Read-only output bytes, read through the xr interface's E.
        /// </summary>
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [Description("Use this property to read the output the component object has produced.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public byte[] OutputBytes
        {
            get
            {
                try
                {
                    return ((xr)obj).E();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to a and Qy. The constructor starts it at "".
        /// </summary>
        [DefaultValue("")]
        [Category("OfficeVerifier")]
        [Description("Defines where to save the modified signed document.")]
        [Browsable(true)]
        public string OutputFile
        {
            get
            {
                try
                {
                    return obj.a();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    obj.Qy(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to x and QQ. Reading it returns whatever stream the engine holds, possibly
        /// null.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [Category("OfficeVerifier")]
        [Description("The stream where the modified signed document would be saved.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stream OutputStream
        {
            get
            {
                try
                {
                    return obj.x();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    obj.QQ(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to ij and QH. The constructor starts it at "".
        /// </summary>
        [DefaultValue("")]
        [Category("OfficeVerifier")]
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        [Browsable(true)]
        public string Profile
        {
            get
            {
                try
                {
                    return obj.ij();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    obj.QH(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Enum wrapper over the engine's integer setting.
        /// </summary>
        [DefaultValue(OfficeverifierRevocationChecks.crcAuto)]
        [Category("OfficeVerifier")]
        [Description("Specifies the kind(s) of revocation check to perform.")]
        [Browsable(true)]
        public OfficeverifierRevocationChecks RevocationCheck
        {
            get
            {
                try
                {
                    // Unchecked cast from the engine integer. For example, the 1 written by the
                    // constructor comes back as the member whose value is 1.
                    return ((OfficeverifierRevocationChecks)obj.iD());
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    // The enum is passed to the engine as its underlying int.
                    obj.QJ((int)value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

        /// <summary>
        /// Kept by the engine as a string. Forwards to ia and Qv, with "" as the starting value.
        /// </summary>
        [DefaultValue("")]
        [Category("OfficeVerifier")]
        [Description("Specifies the validation moment.")]
        [Browsable(true)]
        public string ValidationMoment
        {
            get
            {
                try
                {
                    return obj.ia();
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
            set
            {
                try
                {
                    obj.Qv(value);
                }
                catch (zi e)
                {
                    throw new SecureBlackboxOfficeverifierException(e);
                }
            }
        }

		#endregion

		#region Events

        /// <summary>
        /// Raised through FireChainElementDownload. The handler can change the Action field, and
        /// that value goes back to the engine.
        /// </summary>
        [Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;

		public delegate void OnChainElementDownloadHandler(object sender, OfficeverifierChainElementDownloadEventArgs e);

        /// <summary>
        /// Follows the FireSupercoreIntercept pattern. action is a one-element array used as an
        /// in/out slot: its first element seeds e._Action, and after the handler (or its failure)
        /// the possibly changed value is written back for the engine.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
			if (OnChainElementDownload != null) {
				OfficeverifierChainElementDownloadEventArgs e = new OfficeverifierChainElementDownloadEventArgs();
				e.Charset = this.obj.IP();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Location = location;
				// Only element 0 of the array is read or written. An empty array throws
				// IndexOutOfRangeException here, before the try block.
				e._Action = action[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnChainElementDownload(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnChainElementDownload, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// The write-back sits after the catch, so a change a handler made before throwing
				// is still returned.
				action[0] = e._Action;
			}
		}

        /// <summary>
        /// Raised through FireChainElementNeeded. Nothing flows back to the engine through
        /// arguments.
        /// </summary>
        [Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;

		public delegate void OnChainElementNeededHandler(object sender, OfficeverifierChainElementNeededEventArgs e);

        /// <summary>
        /// Same pattern with no write-back. The handler only receives the kind and the two RDN
        /// strings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
			if (OnChainElementNeeded != null) {
				OfficeverifierChainElementNeededEventArgs e = new OfficeverifierChainElementNeededEventArgs();
				e.Charset = this.obj.IP();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnChainElementNeeded(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnChainElementNeeded, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

			}
		}

        /// <summary>
        /// Raised through FireChainElementStore. The handler can supply a URI that is returned to
        /// the engine.
        /// </summary>
        [Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;

		public delegate void OnChainElementStoreHandler(object sender, OfficeverifierChainElementStoreEventArgs e);

        /// <summary>
        /// URI is a one-element in/out slot, while body is passed as the same array reference. For
        /// example, URI = {""} with a handler that sets the URI to "x" leaves URI[0] as "x" for the
        /// engine.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI) {
			if (OnChainElementStore != null) {
				OfficeverifierChainElementStoreEventArgs e = new OfficeverifierChainElementStoreEventArgs();
				e.Charset = this.obj.IP();
				e._Kind = kind;
				e._Body = body;
				// Element 0 is read before the try block, so an empty URI array fails before any
				// handler runs.
				e._URI = URI[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnChainElementStore(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnChainElementStore, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the ChainElementStore event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// Written back even when the handler threw, after the error has been reported.
				URI[0] = e._URI;
			}
		}

        /// <summary>
        /// Raised through FireChainValidated. It reports only and returns nothing.
        /// </summary>
        [Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;

		public delegate void OnChainValidatedHandler(object sender, OfficeverifierChainValidatedEventArgs e);

        /// <summary>
        /// Same pattern with four values passed in and none written back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails) {
			if (OnChainValidated != null) {
				OfficeverifierChainValidatedEventArgs e = new OfficeverifierChainValidatedEventArgs();
				e.Charset = this.obj.IP();
				e._Index = index;
				e._SubjectRDN = subjectRDN;
				e._ValidationResult = validationResult;
				e._ValidationDetails = validationDetails;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnChainValidated(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnChainValidated, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the ChainValidated event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}
			}
		}

        /// <summary>
        /// Raised through FireChainValidationProgress. The handler's Action choice goes back to the
        /// engine.
        /// </summary>
        [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;

		public delegate void OnChainValidationProgressHandler(object sender, OfficeverifierChainValidationProgressEventArgs e);

        /// <summary>
        /// action[0] seeds e._Action and receives it back after the handler, as in
        /// FireChainElementDownload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
			if (OnChainValidationProgress != null) {
				OfficeverifierChainValidationProgressEventArgs e = new OfficeverifierChainValidationProgressEventArgs();
				e.Charset = this.obj.IP();
				e._EventKind = eventKind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				// Reading element 0 outside the try block means a bad array fails before any
				// handler runs.
				e._Action = action[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnChainValidationProgress(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnChainValidationProgress, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// Runs after the catch, so the engine always gets the latest Action value.
				action[0] = e._Action;
			}
		}

        /// <summary>
        /// Raised through FireDocumentLoaded. Setting Cancel is reported back to the engine.
        /// </summary>
        [Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;

		public delegate void OnDocumentLoadedHandler(object sender, OfficeverifierDocumentLoadedEventArgs e);

        /// <summary>
        /// cancel is a one-element in/out slot. For example, with cancel = {false}, a handler that
        /// sets Cancel to true leaves cancel[0] true when the method returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel) {
			if (OnDocumentLoaded != null) {
				OfficeverifierDocumentLoadedEventArgs e = new OfficeverifierDocumentLoadedEventArgs();
				e.Charset = this.obj.IP();
				// The engine's incoming value is the handler's starting value.
				e._Cancel = cancel[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnDocumentLoaded(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnDocumentLoaded, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// The handler's final Cancel value is returned even if the handler threw
				// afterwards.
				cancel[0] = e._Cancel;
			}
		}

        /// <summary>
        /// Raised by FireError and also directly from the other Fire* methods' catch blocks when a
        /// handler fails.
        /// </summary>
        [Description("Information about errors during the signature validation.")]
		public event OnErrorHandler OnError;

		public delegate void OnErrorHandler(object sender, OfficeverifierErrorEventArgs e);

        /// <summary>
        /// Differs from the other Fire* methods only in its catch block: a failing OnError handler
        /// goes to obj.f alone, and OnError is not raised again, which would recurse.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				OfficeverifierErrorEventArgs e = new OfficeverifierErrorEventArgs();
				e.Charset = this.obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnError(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnError, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					// Code -1 with the OnError handler's message, as in the other wrappers.
					zi zie = new zi(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
					// The only report of a failure in an OnError handler.
					obj.f(zie);
				}
			}
		}

        /// <summary>
        /// Raised through FireNotification with an event id and parameter strings. Nothing flows
        /// back.
        /// </summary>
        [Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnNotificationHandler(object sender, OfficeverifierNotificationEventArgs e);

        /// <summary>
        /// Same pattern with no write-back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				OfficeverifierNotificationEventArgs e = new OfficeverifierNotificationEventArgs();
				e.Charset = this.obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnNotification(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}
			}
		}

        /// <summary>
        /// Raised through FireSignatureFound. The handler decides whether the signature and its
        /// chain are validated.
        /// </summary>
        [Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;

		public delegate void OnSignatureFoundHandler(object sender, OfficeverifierSignatureFoundEventArgs e);

        /// <summary>
        /// validateSignature and validateChain are one-element in/out slots. Their incoming values
        /// seed the args, and after the handler both are written back for the engine.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound != null) {
				OfficeverifierSignatureFoundEventArgs e = new OfficeverifierSignatureFoundEventArgs();
				e.Charset = this.obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				// Both slots are read before the try block, so either array being empty fails
				// before the handler.
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnSignatureFound(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnSignatureFound, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the SignatureFound event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// Both flags are returned even when the handler threw.
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}

        /// <summary>
        /// Raised through FireSignatureValidated. It reports only.
        /// </summary>
        [Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;

		public delegate void OnSignatureValidatedHandler(object sender, OfficeverifierSignatureValidatedEventArgs e);

        /// <summary>
        /// Same pattern. The result integer and signer identifiers are passed in, and nothing is
        /// written back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
			if (OnSignatureValidated != null) {
				OfficeverifierSignatureValidatedEventArgs e = new OfficeverifierSignatureValidatedEventArgs();
				e.Charset = this.obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnSignatureValidated(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnSignatureValidated, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}
			}
		}

        /// <summary>
        /// Raised through FireTimestampFound. The handler decides whether the timestamp and its
        /// chain are validated.
        /// </summary>
        [Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;

		public delegate void OnTimestampFoundHandler(object sender, OfficeverifierTimestampFoundEventArgs e);

        /// <summary>
        /// Mirrors FireSignatureFound: validateTimestamp and validateChain are one-element slots
        /// read into the args and written back afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
			if (OnTimestampFound != null) {
				OfficeverifierTimestampFoundEventArgs e = new OfficeverifierTimestampFoundEventArgs();
				e.Charset = this.obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateTimestamp = validateTimestamp[0];
				e._ValidateChain = validateChain[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnTimestampFound(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnTimestampFound, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the TimestampFound event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// Returned to the engine after any error reporting, as in FireSignatureFound.
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}

        /// <summary>
        /// Raised through FireTimestampValidated. It reports only.
        /// </summary>
        [Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;

		public delegate void OnTimestampValidatedHandler(object sender, OfficeverifierTimestampValidatedEventArgs e);

        /// <summary>
        /// Same pattern, with the time passed as a string and three integer results, and no
        /// write-back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
			if (OnTimestampValidated != null) {
				OfficeverifierTimestampValidatedEventArgs e = new OfficeverifierTimestampValidatedEventArgs();
				e.Charset = this.obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._Time = time;
				e._ValidationResult = validationResult;
				e._ChainValidationResult = chainValidationResult;
				e._ChainValidationDetails = chainValidationDetails;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnTimestampValidated(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnTimestampValidated, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}
			}
		}

        /// <summary>
        /// Raised through FireTLSCertNeeded with the host and CA names. Nothing is written back
        /// through arguments.
        /// </summary>
        [Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;

		public delegate void OnTLSCertNeededHandler(object sender, OfficeverifierTLSCertNeededEventArgs e);

        /// <summary>
        /// Same pattern with no write-back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				OfficeverifierTLSCertNeededEventArgs e = new OfficeverifierTLSCertNeededEventArgs();
				e.Charset = this.obj.IP();
				e._Host = host;
				e._CANames = CANames;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnTLSCertNeeded(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnTLSCertNeeded, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

			}
		}

        /// <summary>
        /// Raised through FireTLSCertValidate. The handler's Accept value is returned to the
        /// engine.
        /// </summary>
        [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		public delegate void OnTLSCertValidateHandler(object sender, OfficeverifierTLSCertValidateEventArgs e);

        /// <summary>
        /// accept is a one-element in/out slot. For example, with accept = {false}, a handler that
        /// sets Accept to true leaves accept[0] true when the method returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				OfficeverifierTLSCertValidateEventArgs e = new OfficeverifierTLSCertValidateEventArgs();
				e.Charset = this.obj.IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnTLSCertValidate(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnTLSCertValidate, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// Written back after the catch, so a handler that set Accept and then threw still
				// has its choice returned.
				accept[0] = e._Accept;
			}
		}

        /// <summary>
        /// Raised through FireTLSEstablished. The handler can set Abort.
        /// </summary>
        [Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		public delegate void OnTLSEstablishedHandler(object sender, OfficeverifierTLSEstablishedEventArgs e);

        /// <summary>
        /// abort is a one-element in/out slot, while the connection id array is passed as the same
        /// reference.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				OfficeverifierTLSEstablishedEventArgs e = new OfficeverifierTLSEstablishedEventArgs();
				e.Charset = this.obj.IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnTLSEstablished(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnTLSEstablished, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// The handler's Abort value goes back to the engine even after a handler failure.
				abort[0] = e._Abort;
			}
		}

        /// <summary>
        /// Raised through FireTLSHandshake before the handshake. The handler can set Abort.
        /// </summary>
        [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		public delegate void OnTLSHandshakeHandler(object sender, OfficeverifierTLSHandshakeEventArgs e);

        /// <summary>
        /// Same in/out handling of abort[0] as FireTLSEstablished.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				OfficeverifierTLSHandshakeEventArgs e = new OfficeverifierTLSHandshakeEventArgs();
				e.Charset = this.obj.IP();
				e._Host = host;
				e._Abort = abort[0];
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnTLSHandshake(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnTLSHandshake, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}

				// Written back after the catch, as in the other in/out events.
				abort[0] = e._Abort;
			}
		}

        /// <summary>
        /// Raised through FireTLSShutdown. It is the class's DefaultEvent.
        /// </summary>
        [Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		public delegate void OnTLSShutdownHandler(object sender, OfficeverifierTLSShutdownEventArgs e);

        /// <summary>
        /// Same pattern with no write-back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				OfficeverifierTLSShutdownEventArgs e = new OfficeverifierTLSShutdownEventArgs();
				e.Charset = this.obj.IP();
				e._Host = host;
				try {
					if (invoker == null || !invoker.InvokeRequired)
						OnTLSShutdown(this, e);
                    else {
                        lock(syncObj)
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnTLSShutdown, new object[] { this, e });
                            while(!iar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
				} catch (System.Exception ex) {
					zi zie = new zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: "+ex.Message);
					if (OnError != null) {
						OfficeverifierErrorEventArgs errEvent = new OfficeverifierErrorEventArgs();
						errEvent._ErrorCode = zie.p();
						errEvent._Description = zie.W();
						OnError(this, errEvent);
					}
					obj.f(zie);
				}
			}
		}

		#endregion

        #region Methods

        /// <summary>
        /// Makes the deferred license call if needed, then forwards saveChanges to the engine's
        /// H(bool). This is a different overload from the H() that DocumentFormat reads.
        /// </summary>
        public void Close(bool saveChanges)
		{
            // Deferred license step, run only while rtk_pass is false. For example, after the
            // plain Validate constructor path with no key, the first call passes 812, this type
            // and a null rtk to f.L, and every later method call skips this block.
            if (!rtk_pass) {
                f.L(812, typeof(Officeverifier), rtk);
                rtk_pass = true;
            }
            
            // An engine zi becomes SecureBlackboxOfficeverifierException. Other exceptions pass
            // through unchanged.
            try {
				obj.H(saveChanges);
			}
			catch (zi e)
			{
				throw new SecureBlackboxOfficeverifierException(e);
			}
		}

		/// <summary>
		/// Makes the deferred license call if needed. Exactly "NodeID" is answered by r.A() without
		/// the engine, and every other string goes to the zp interface's S.
		/// </summary>
		public string Config(string configurationString)
		{
            // Runs even for "NodeID", because the check comes first.
            if (!rtk_pass) {
                f.L(812, typeof(Officeverifier), rtk);
                rtk_pass = true;
            }
            // The comparison is ordinal and case-sensitive, so "nodeid" goes to the engine.
            if (configurationString == "NodeID") {
				return r.A();
			}
			// The engine's result string is returned as is.
			try {
				return ((zp)obj).S(configurationString);
			}
			catch (zi e)
			{
				throw new SecureBlackboxOfficeverifierException(e);
			}
		}

        /// <summary>
        /// Makes the deferred license call if needed, then forwards both strings to kA and returns
        /// its result.
        /// </summary>
        public string DoAction(string actionID, string actionParams)
        {
            if (!rtk_pass) {
                f.L(812, typeof(Officeverifier), rtk);
                rtk_pass = true;
            }
            
            try {
                // The engine interprets both strings, and the wrapper does no validation.
                return obj.kA(actionID, actionParams);
            }
            catch (zi e)
            {
                throw new SecureBlackboxOfficeverifierException(e);
            }
        }

		/// <summary>
		/// Makes the deferred license call if needed, then opens through the engine's S(bool).
		/// editMode is passed unchanged.
		/// </summary>
		public void Open(bool editMode)
		{
            if (!rtk_pass) {
                f.L(812, typeof(Officeverifier), rtk);
                rtk_pass = true;
            }
            
            try {
                // Opening through the engine can fire DocumentLoaded and the signature events on
                // this thread before the call returns.
                obj.S(editMode);
            }
            catch (zi e)
            {
                throw new SecureBlackboxOfficeverifierException(e);
            }
        }

		/// <summary>
		/// Makes the deferred license call if needed, then forwards the index to GX with no range
		/// check here.
		/// </summary>
		public void Revalidate(int index)
		{
            if (!rtk_pass) {
                f.L(812, typeof(Officeverifier), rtk);
                rtk_pass = true;
            }
            
            try {
				// An out-of-range index is left to the engine, which reports it as a zi and it is
				// rethrown as the component exception.
				obj.GX(index);
			}
			catch (zi e)
			{
				throw new SecureBlackboxOfficeverifierException(e);
			}
		}

		/// <summary>
		/// Makes the deferred license call if needed, then forwards sigIndex to K.
		/// </summary>
		public void Unsign(int sigIndex)
		{
            if (!rtk_pass) {
                f.L(812, typeof(Officeverifier), rtk);
                rtk_pass = true;
            }
            
            try {
				// The wrapper does no index check. Engine errors are wrapped.
				obj.K(sigIndex);
			}
			catch (zi e)
			{
				throw new SecureBlackboxOfficeverifierException(e);
			}
		}

		/// <summary>
		/// Makes the deferred license call if needed, then calls the engine's own l(), not the QUf
		/// interface's l() that DocumentType uses.
		/// </summary>
		public void Verify()
		{
            if (!rtk_pass) {
                f.L(812, typeof(Officeverifier), rtk);
                rtk_pass = true;
            }
            
            try {
                // Events raised during the engine call come back through the Fire* methods above
                // before this call returns.
                obj.l();
            }
            catch (zi e)
            {
                throw new SecureBlackboxOfficeverifierException(e);
            }
        }

        #endregion
    }
}
