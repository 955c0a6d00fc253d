/*
 * Puts a component face on a QDN engine object. Every property accessor and operation method
 * forwards to that engine and rethrows its jAv exceptions as IPWorksEncryptCmsException. The
 * constructor builds the engine, loads each setting's starting value, and then licenses the
 * instance, either with a runtime key or through LicenseManager. Operations and Config run a
 * one-time key check before forwarding. The hidden public Fire methods raise the four events,
 * either directly or by posting to the InvokeThrough context and waiting for the handler, and hand
 * any handler exception back to the engine.
 */
namespace nsoftware.IPWorksEncrypt {

    using System;


    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using ipc220B;

    /// <summary>
    /// LicenseManager.Validate finds its provider through this LicenseProvider attribute, and
    /// DefaultEvent picks the event a designer opens first.
    /// </summary>
    [LicenseProvider(typeof(CmsExtraValues))]
    
    [DefaultEvent("OnSignerCertInfo")]
    
    public class Cms : System.ComponentModel.Component, QkA {
        /// <summary>
        /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
        /// exception gives null, so the constructor's branch test cannot throw from here.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Returns null as written, so GetHttpContext is null unless httpCtx has been assigned.
        /// </summary>
        private static object GetHttpContextBase() { 
            return null;
        }

        /// <summary>
        /// Token passed to LicenseManager.LockContext and UnlockContext. Unlocking requires the
        /// same object that locked, so one static instance serves every Cms.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Checked first by GetHttpContext and starts null.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Engine that holds every setting and performs each operation. It is created in the
        /// constructor with this component and syncObj, and disposed in MyDispose.
        /// </summary>
        private QDN obj;
        
        /// <summary>
        /// Lock shared with the engine and taken by InvokeEvent, so marshalled event calls run one
        /// at a time.
        /// </summary>
        private object syncObj;
        
        /// <summary>
        /// Runtime license key. It is set by the constructor or the RuntimeLicense setter, filled
        /// lazily by the RuntimeLicense getter, and passed to the jUf calls.
        /// </summary>
        private string rtk;
        
        /// <summary>
        /// License returned by LicenseManager.Validate on the plain constructor path, disposed and
        /// cleared in MyDispose.
        /// </summary>
        private System.ComponentModel.License lob;

        /// <summary>
        /// Backing field of InvokeThrough. When it is null, events run on the thread that fires
        /// them.
        /// </summary>
        private SynchronizationContext invoker;

        public delegate void OnErrorHandler(object sender, CmsErrorEventArgs e);

        public delegate void OnLogHandler(object sender, CmsLogEventArgs e);

        public delegate void OnRecipientInfoHandler(object sender, CmsRecipientInfoEventArgs e);

        public delegate void OnSignerCertInfoHandler(object sender, CmsSignerCertInfoEventArgs e);

        // Default constructor
        public Cms() : this(null, null) {}
        /// <summary>
        /// Key-only form with no container; the key is checked at once by RTKCheck.
        /// </summary>
        public Cms(string rtk) : this(null, rtk) {}
        public Cms(System.ComponentModel.IContainer container) : this(container, null) {}
        

        /// <summary>
        /// Set after jUf.r has run in RTKCheck, so later calls skip the check. It stays false if
        /// that call throws, so the next call tries again.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Adds itself to the container first, then builds the engine and loads its settings, then
        /// licenses. Example: new Cms("key") stores the key and runs RTKCheck at once. new Cms()
        /// with no key goes to LicenseManager.Validate, which throws LicenseException if the
        /// provider rejects it, and keeps the returned License in lob.
        /// </summary>
        public Cms(System.ComponentModel.IContainer container, string rtk) {
            if (container != null) container.Add(this);
            try {
                // syncObj must exist before the engine, which receives it.
                syncObj = new Object();
                obj = new QDN(this, syncObj);
                ((jAQ)obj).x("IPWorksEncrypt");
                obj.s("8505");
                // Each call here is the one the matching property setter makes, so these are the
                // starting values. DetachedSignature is false, DetachedSignatureData empty,
                // EnableCompression false, EncryptionAlgorithm "3DES" and IncludeCertificates 1.
                // InputFile, InputMessage and OutputFile are empty, OutputFormat is "PEM",
                // SignatureHashAlgorithm is "SHA256", and UseOAEP and UsePSS are false. These
                // agree with the DefaultValue attributes below.
                obj.B(false);
                obj.L(new byte[0]);
                obj.V(false);
                obj.U("3DES");
                obj.Z(1);
                obj.QQ("");
                obj.Qo(new byte[0]);
                obj.Qr("");
                obj.QE("PEM");
                obj.j("SHA256");
                obj.Y(false);
                obj.K(false);
                
            } catch (jAv) {}
            // A key given here skips LicenseManager completely.
            if(rtk != null) {
                this.rtk = rtk;
                RTKCheck();
            }
            else if (Cms.GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // Locking on the LicenseManager type keeps two constructors from swapping the
                // process-wide CurrentContext at the same time.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    LicenseContext lc = LicenseManager.CurrentContext;
                    try
                    {
                        // jUp is the context only for this one Validate call. LockContext stops
                        // other code from replacing it meanwhile.
                        LicenseManager.CurrentContext = new jUp();
                        LicenseManager.LockContext(licenseManagerLock);
                        // Any exception, LicenseException included, is dropped on this path, and
                        // lob stays null.
                        LicenseManager.Validate(typeof(Cms), this);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Unlocking must come before restoring, because LicenseManager refuses to
                        // change CurrentContext while it is locked.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = lc;
                    }
                }
            }
            else
                lob = LicenseManager.Validate(typeof(Cms), this);
        }

        /// <summary>
        /// The getter returns fixed text and the setter discards any value, so assigning About has
        /// no effect.
        /// </summary>
        [DefaultValue("IPWorks Encrypt 2022 - www.nsoftware.com")]
        [Description("Information about the component. Click to visit the product web page.")]
        [Editor("nsoftware.IPWorksEncrypt.AboutCmsTypeEditor, nsoftware.IPWorksEncrypt.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [ParenthesizePropertyName(true)]
        
        public string About {
            get { return "IPWorks Encrypt 2022 [Build 8505]"; }
            set { }
        }
        
        [DefaultValue("")]
        [Category("CMS")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public string RuntimeLicense {
            // Returns a stored key when it is non-empty. Otherwise it asks jUf.B, caches the
            // answer in rtk, and returns "" if rtk is still null.
            get { 
            if (!object.ReferenceEquals(rtk, null) && rtk.Length > 0) return rtk; 
            else 
            {
	  				try
	  				{
                        int l = 0;
                        // If this lookup throws, rtk keeps its old null or empty value.
                        rtk = jUf.B(87, typeof(Cms), ref l);
                    } 
                    catch (Exception) {}
                    return (!object.ReferenceEquals(rtk, null)) ? rtk : "";
                }
            
            }
            // Null and empty values are ignored. "-" is first stored and then cleared to null, so
            // the next get calls jUf.B again. Setting a key here does not run RTKCheck.
            set {
            if (!object.ReferenceEquals(value, null) && value.Length > 0) {
                    rtk = value;
                }
            if (value == "-") rtk = null;
            }
        }
        
        /// <summary>
        /// Calls jUf.r with the current key until one call succeeds. Every operation and Config
        /// call this before their try blocks, so its exceptions reach the caller without being
        /// turned into IPWorksEncryptCmsException.
        /// </summary>
        private void RTKCheck() {
            if (!rtk_pass) {
                jUf.r(87, typeof(Cms), rtk);
                rtk_pass = true;
            }

        }

        /// <summary>
        /// Releases the license before the engine. lob is set to null, so a repeat call skips it.
        /// </summary>
        private void MyDispose() {
            
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// Releases both objects whatever the disposing flag is. The finally block makes
        /// base.Dispose run even if releasing throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        /**
         * This event is fired when information about errors during data delivery are available.
         */
        
        [Description("Information about errors during data delivery.")]
        
        public event Cms.OnErrorHandler OnError;
        /// <summary>Information about errors during data delivery.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            // Calls the handler through InvokeEvent only when InvokeThrough is set and differs
            // from the current SynchronizationContext. Posting to the context the caller is
            // already on and then waiting could block the handler forever. A handler exception
            // becomes a jAv with code -1 and goes to obj.G. Unlike the other Fire methods, this
            // one does not call ReportEventError, which would call the same OnError handler again.
            if (OnError != null) {
                CmsErrorEventArgs e = new CmsErrorEventArgs();
                // Each event's args get the engine's obj.f() value as Charset, the same value the
                // text properties use for conversion.
                e.Charset = obj.f();
                e._ErrorCode = errorCode;
                e._Description = description;

                try {
                    // This compares references, because SynchronizationContext does not override
                    // ==.
                    if (invoker != null && !(invoker == SynchronizationContext.Current)) {
                        InvokeEvent(OnError, e);
                    } else OnError(this, e);
                } catch (Exception ex) {
                    jAv jav = new jAv(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);	
                    obj.G(jav);
                }
            }
        }
        /**
         * This event fires with log information during processing.
         */
        
        [Description("Fires with log information during processing.")]
        
        public event Cms.OnLogHandler OnLog;
        /// <summary>Fires with log information during processing.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLog(int logLevel, string message, string logType) {
            // Dispatches like FireError. A failing handler is first reported to OnError through
            // ReportEventError, then handed to obj.G.
            if (OnLog != null) {
                CmsLogEventArgs e = new CmsLogEventArgs();
                e.Charset = obj.f();
                e._LogLevel = logLevel;
                e._Message = message;
                e._LogType = logType;
                try {
                    if (invoker != null && !(invoker == SynchronizationContext.Current)) {
                        InvokeEvent(OnLog, e);
                    } else OnLog(this, e);
                } catch (Exception ex) {
                    jAv jav = new jAv(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
                    ReportEventError(jav);	
                    obj.G(jav);
                }
            }
        }
        /**
         * This event is fired for each recipient certificate of the encrypted message.
         */
        
        [Description("This event is fired for each recipient certificate of the encrypted message.")]
        
        public event Cms.OnRecipientInfoHandler OnRecipientInfo;
        /// <summary>This event is fired for each recipient certificate of the encrypted message.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) {
            // Packs one recipient's issuer, serial number, subject key identifier and encryption
            // algorithm into the args. Dispatch and error handling match FireLog.
            if (OnRecipientInfo != null) {
                CmsRecipientInfoEventArgs e = new CmsRecipientInfoEventArgs();
                e.Charset = obj.f();
                e._Issuer = issuer;
                e._SerialNumber = serialNumber;
                e._SubjectKeyIdentifier = subjectKeyIdentifier;
                e._EncryptionAlgorithm = encryptionAlgorithm;
                try {
                    if (invoker != null && !(invoker == SynchronizationContext.Current)) {
                        InvokeEvent(OnRecipientInfo, e);
                    } else OnRecipientInfo(this, e);
                } catch (Exception ex) {
                    jAv jav = new jAv(ex, -1, "An unhandled error occurred in the RecipientInfo event handler: " + ex.Message);
                    ReportEventError(jav);	
                    obj.G(jav);
                }
            }
        }
        /**
         * This event is fired for each signer certificate of the signed message.
         */
        
        [Description("Fired during verification of the signed message.")]
        
        public event Cms.OnSignerCertInfoHandler OnSignerCertInfo;
        /// <summary>Fired during verification of the signed message.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
            // Carries the signer's identifiers and encoded certificate bytes. Dispatch and error
            // handling match FireLog.
            if (OnSignerCertInfo != null) {
                CmsSignerCertInfoEventArgs e = new CmsSignerCertInfoEventArgs();
                e.Charset = obj.f();
                e._Issuer = issuer;
                e._SerialNumber = serialNumber;
                e._SubjectKeyIdentifier = subjectKeyIdentifier;
                e._CertEncodedB = certEncoded;
                try {
                    if (invoker != null && !(invoker == SynchronizationContext.Current)) {
                        InvokeEvent(OnSignerCertInfo, e);
                    } else OnSignerCertInfo(this, e);
                } catch (Exception ex) {
                    jAv jav = new jAv(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
                    ReportEventError(jav);	
                    obj.G(jav);
                }
            }
        }
        /// <summary>
        /// Turns a handler failure into an OnError call, with ce.W() as the code and ce.x() as the
        /// description. It calls OnError on the current thread even when InvokeThrough is set, and
        /// leaves Charset unset on the args.
        /// </summary>
        private void ReportEventError(jAv ce) {
            if (OnError != null) {
                CmsErrorEventArgs e = new CmsErrorEventArgs();
                e._ErrorCode = ce.W();
                e._Description = ce.x();
                OnError(this, e);
            }
        }
        
        /// <summary>
        /// Setting null makes every Fire method call its handlers directly on the firing thread.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public SynchronizationContext InvokeThrough {
            get {
                return invoker;
            }
            set {
                invoker = value;
            }
        }
        
        /// <summary>
        /// Posts the handler to invoker and loops on jAb.W until the callback sets finished, so the
        /// Fire method returns only after the handler has run. syncObj is held the whole time, so
        /// an event fired from another thread waits until the current handler completes.
        /// DynamicInvoke wraps handler exceptions in TargetInvocationException, which is why
        /// InnerException is taken.
        /// </summary>
        private void InvokeEvent(Delegate OnEventDelegate, Object OnEventArgs) {
	        lock (syncObj) {
	            bool finished = false;
	            Exception handlerError = null;
	            // finished is set in a finally block so the wait below ends even when the handler
	            // throws. Such an exception is kept and rethrown here, so the calling Fire method's
	            // catch block sees it.
	            invoker.Post(new SendOrPostCallback(obj => { try { OnEventDelegate.DynamicInvoke(this, OnEventArgs); } catch (Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }), null);
	            while (!finished)
	                jAb.W(syncObj, 10);
	            if (handlerError != null) throw handlerError;
	        }
		}
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public Object SyncRoot {
            // Both accessors go straight to the engine; this class keeps no copy.
            get { return obj.K(); } 
            set { obj.wy(value); }
        }
        /**
         * A collection of certificates used for signing and decryption.
         */
        [Browsable(true)]
        [Description("A collection of certificates used for signing and decryption.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList Certificates { 
            // Each read builds a new CertificateList around obj.Xv(). The property has no setter.
            get {
                try {
                     return new CertificateList(obj.Xv(), false);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * Specifies whether to include a detached signature when signing a message.
         */
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Specifies whether to include a detached signature when signing a message.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DetachedSignature { 
            // Here and in every accessor below, an engine jAv is rethrown wrapped in
            // IPWorksEncryptCmsException, and other exception types pass through unchanged.
            get {
                try {
                     return obj.a();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.B(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The detached signature.
         */
        [Browsable(false)]
        [Description("The detached signature.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] DetachedSignatureDataB { 
            get {
                try {
                     return obj.XL();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     // The array is cloned before it is stored, so later changes to the caller's
                     // array do not reach the engine. Null is passed on as null.
                     obj.L((value != null) ? ((byte[]) value.Clone()) : null);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The detached signature.
         */
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The detached signature.")]
        [Category("CMS")]
        public string DetachedSignatureData { 
            get {
                try {
                     // Text view of DetachedSignatureDataB. The bytes are converted by QED.O with
                     // the engine's obj.f() value, and the setter converts back with QED.G.
                     return QED.O(obj.XL(), obj.f());
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.L(QED.G(value, obj.f()));
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        public void SetDetachedSignatureData(byte[] value, int offset, int length) {
            try {
                 // Stores the bytes picked by offset and length, through jAU.Q, in the same place
                 // the DetachedSignatureDataB setter uses.
                 obj.L(jAU.Q(value, offset, length));
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Specifies whether to compress the message.
         */
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Specifies whether to compress the message.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool EnableCompression { 
            get {
                try {
                     return obj.XF();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     // The constructor sets this false, which matches the DefaultValue, so
                     // designers do not serialize the untouched setting.
                     obj.V(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The algorithm used for encryption.
         */
        [Browsable(true)]
        [DefaultValue("3DES")]
        [Description("The algorithm used for encryption.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string EncryptionAlgorithm { 
            get {
                try {
                     return obj.XX();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            // This class does not check the name. Whatever the engine rejects with jAv comes back
            // as IPWorksEncryptCmsException.
            set {
                try {
                     obj.U(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * Specifies whether to include the signer's certificate with the signed message.
         */
        [Browsable(true)]
        [DefaultValue(CmsIncludeCertificates.icsSignerCerts)]
        [Description("Specifies whether to include the signer's certificate with the signed message.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CmsIncludeCertificates IncludeCertificates { 
            get {
                try {
                     // Stored as an int, and the enum casts are unchecked. An int with no matching
                     // CmsIncludeCertificates member reads back as that raw number. The
                     // constructor stores 1.
                     return (CmsIncludeCertificates) obj.XW();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.Z((int) value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The file to process.
         */
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The file to process.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string InputFile { 
            get {
                try {
                     return obj.XC();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     // Stored as given; the constructor starts it as "".
                     obj.QQ(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The message to process.
         */
        [Browsable(false)]
        [Description("The message to process.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] InputMessageB { 
            get {
                try {
                     return obj.XE();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     // Cloned before storing, like DetachedSignatureDataB. Null is passed on as
                     // null.
                     obj.Qo((value != null) ? ((byte[]) value.Clone()) : null);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The message to process.
         */
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The message to process.")]
        [Category("CMS")]
        public string InputMessage { 
            get {
                try {
                     // Text view of InputMessageB, converted with QED.O and QED.G and the engine's
                     // obj.f() value.
                     return QED.O(obj.XE(), obj.f());
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.Qo(QED.G(value, obj.f()));
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        public void SetInputMessage(byte[] value, int offset, int length) {
            try {
                 // Stores the slice picked by offset and length, through jAU.Q, where the
                 // InputMessageB setter stores its bytes.
                 obj.Qo(jAU.Q(value, offset, length));
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * The output file.
         */
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The output file.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string OutputFile { 
            get {
                try {
                     return obj.XS();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.Qr(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * Specifies the output format.
         */
        [Browsable(true)]
        [DefaultValue("PEM")]
        [Description("Specifies the output format.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string OutputFormat { 
            get {
                try {
                     // Starts as "PEM" from the constructor. Other values are checked only by the
                     // engine.
                     return obj.Xh();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.QE(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The output message after processing.
         */
        [Browsable(false)]
        [Description("The output message after processing.")]
        [Category("CMS")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] OutputMessageB { 
            // Read-only here; the value comes from obj.Xo().
            get {
                try {
                     return obj.Xo();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The output message after processing.
         */
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The output message after processing.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OutputMessage { 
            get {
                try {
                     // Converted with the same QED.O and obj.f() pair as the other text views.
                     return QED.O(obj.Xo(), obj.f());
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The collection of recipient certificates.
         */
        [Browsable(false)]
        [Description("The collection of recipient certificates.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList RecipientCerts { 
            get {
                try {
                     // Like Certificates, each read gives a new CertificateList wrapper.
                     // AddRecipientCert is the only adder in this class.
                     return new CertificateList(obj.XG(), false);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The signature hash algorithm used during signing.
         */
        [Browsable(true)]
        [DefaultValue("SHA256")]
        [Description("The signature hash algorithm used during signing.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SignatureHashAlgorithm { 
            get {
                try {
                     // Starts as "SHA256" from the constructor.
                     return obj.XR();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.j(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * The collection of signer certificates.
         */
        [Browsable(false)]
        [Description("The collection of signer certificates.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList SignerCerts { 
            get {
                try {
                     // Each read wraps obj.Xy() in a new CertificateList, and the property has no
                     // setter.
                     return new CertificateList(obj.Xy(), false);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * This property specifies whether or not to use Optimal Asymmetric Encryption Padding (OAEP).
         */
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("This property specifies whether or not to use Optimal Asymmetric Encryption Padding (OAEP).")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseOAEP { 
            get {
                try {
                     // Starts false from the constructor, as does UsePSS below.
                     return obj.XP();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.Y(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * Whether to use RSA-PSS during signing and verification.
         */
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Whether to use RSA-PSS during signing and verification.")]
        [Category("CMS")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UsePSS { 
            get {
                try {
                     return obj.Xk();
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
            
            set {
                try {
                     obj.K(value);
                }
                catch (jAv e) {
                    throw new IPWorksEncryptCmsException(e);
                }
            }
        }
        /**
         * Adds a certificate.
         */
        public void AddCertificate(int certStoreType, string certStore, string certStorePassword, string certSubject) {
            // RTKCheck runs before the try, so a license failure is not turned into
            // IPWorksEncryptCmsException. The four arguments reach the engine unchanged.
            RTKCheck();
            try {
                 obj.Q(certStoreType, certStore, certStorePassword, certSubject);
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Adds a recipient certificate.
         */
        public void AddRecipientCert(byte[] certEncoded) {
            RTKCheck();
            try {
                 // The array is passed as given, without the Clone the byte property setters use.
                 obj.N(certEncoded);
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        public string Config(string configurationString) {
            // Four exact, case-sensitive keys are answered here without the engine or RTKCheck.
            // "NodeID" comes from Qkp.I(), "BuildInfo" and "MajorVersion" are fixed text, and
            // "LicenseInfo" comes from jUf.Q with the current key. Everything else, null included,
            // goes through RTKCheck to obj.wX.
            if (configurationString == "NodeID") return Qkp.I();
            else if (configurationString == "BuildInfo") return "22.0.8505";
            else if (configurationString == "MajorVersion") return "22";
            else if (configurationString == "LicenseInfo") return jUf.Q(87, typeof(Cms), rtk, "");
            
            // TrimStart with an empty array strips leading white space. Example: "
            // usefipscompliantapi=true" matches, because the prefix ignores case and '=' is at
            // index 20 > 0, so jUf.e(rtk) runs before the engine sees the string.
            // "UseFIPSCompliantAPI" alone has no '=' and skips the call.
            if (!object.ReferenceEquals(configurationString, null) && configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                jUf.e(rtk);
            }
            RTKCheck();try {
                 return obj.wX(configurationString);
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Decrypts the inputted message.
         */
        public void Decrypt() {
            // The operations from here on share one shape: RTKCheck, then one engine call, with
            // jAv rethrown as IPWorksEncryptCmsException.
            RTKCheck();
            try {
                 obj.T();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Decrypts and verifies the signature of the inputted message.
         */
        public void DecryptAndVerifySignature() {
            // Same shape as Decrypt, forwarding to obj.M().
            RTKCheck();
            try {
                 obj.M();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Encrypts the inputted message.
         */
        public void Encrypt() {
            // Same shape, forwarding to the parameterless obj.L(), which is a different overload
            // from the one the byte setters use.
            RTKCheck();
            try {
                 obj.L();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Returns the certificate info for each recipient of an encrypted message.
         */
        public void GetRecipientInfo() {
            // Returns nothing itself. In this class, OnRecipientInfo, raised by FireRecipientInfo,
            // is the only path for per-recipient details.
            RTKCheck();
            try {
                 obj.d();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Returns the certificate info for each signer of a signed message.
         */
        public void GetSignerCertInfo() {
            // Returns nothing itself. OnSignerCertInfo, raised by FireSignerCertInfo, carries each
            // signer's details.
            RTKCheck();
            try {
                 obj.N();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Reset the component to its initial state.
         */
        public void Reset() {
            // Resets only the engine. The key, rtk_pass, InvokeThrough and event subscriptions
            // held by this class stay as they are.
            RTKCheck();
            try {
                 obj.I();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Sets the InputStream that sensitive data is read from.
         */
        public void SetInputStream(Stream inputStream) {
            // The Stream is cast to QEE before it reaches the engine. The cast sits inside the
            // try, but only jAv is translated.
            RTKCheck();
            try {
                 obj.Q((QEE) inputStream);
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Sets the OutputStream that sensitive data is written to.
         */
        public void SetOutputStream(Stream outputStream) {
            // Cast to QEE the same way as SetInputStream, then passed to obj.r.
            RTKCheck();
            try {
                 obj.r((QEE) outputStream);
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Signs the inputted message.
         */
        public void Sign() {
            // Same shape as Decrypt, forwarding to obj.G().
            RTKCheck();
            try {
                 obj.G();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Signs and encrypts the inputted message.
         */
        public void SignAndEncrypt() {
            // Same shape, forwarding to the parameterless obj.Q().
            RTKCheck();
            try {
                 obj.Q();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }
        /**
         * Verifies the signed message.
         */
        public void VerifySignature() {
            // Same shape, forwarding to obj.W().
            RTKCheck();
            try {
                 obj.W();
            }
            catch (jAv e) {
                throw new IPWorksEncryptCmsException(e);
            }
        }

    }
}
