/*
 * Wraps a document decryption engine held in obj as a designer-friendly Component. Inputs come
 * from InputFile, InputStream or InputBytes, outputs go to OutputFile, OutputStream or
 * OutputBytes, and Password plus Decrypt drive the run. Nearly every property and method forwards
 * to obj and rethrows a caught zi as the component's own exception type. The constructor picks a
 * license path and records in rtk_pass whether the later one-time f.L call is still owed by
 * Config, Decrypt or DoAction. The public Fire methods raise the events, optionally marshalled
 * onto the InvokeThrough control's thread while syncObj, also handed to obj, is locked.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using sbx220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The Office Decryption Component.
    /// </summary>
    [DefaultEvent("OnNotification")]
    [LicenseProvider(typeof(OfficedecryptorExtraValues))]
    public class Officedecryptor : Component, IDisposable, QUp, za {

        /// <summary>
        /// Static so that every instance locks and unlocks LicenseManager's context with the same
        /// key object.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Created with this component and syncObj. Every property and action below forwards to it,
        /// so it must exist before any of them is used. It is disposed in MyDispose.
        /// </summary>
        private QUs obj;
        /// <summary>
        /// Shared with obj at construction and held by each Fire method while a handler runs on the
        /// invoker thread.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Null until a key is passed to the constructor, set through RuntimeLicense, or derived by
        /// the RuntimeLicense getter.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Holds the License from the plain LicenseManager.Validate path only, so that MyDispose
        /// can release it.
        /// </summary>
        private License lob;
        /// <summary>
        /// Backing field of InvokeThrough. When it is null or already on the calling thread,
        /// handlers run directly.
        /// </summary>
        private System.Windows.Forms.Control invoker;

        /// <summary>
        /// Each handler gets this component as sender and the event-args type that matches its
        /// event.
        /// </summary>
        public delegate void OnDecryptionPasswordNeededHandler(object sender, OfficedecryptorDecryptionPasswordNeededEventArgs e);
        public delegate void OnErrorHandler(object sender, OfficedecryptorErrorEventArgs e);
        public delegate void OnNotificationHandler(object sender, OfficedecryptorNotificationEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, OfficedecryptorSupercoreInterceptEventArgs e);

        // Constructor for Officedecryptor.
        public Officedecryptor() : this(null, null) { }

        // Constructor for Officedecryptor accepting a run-time license key.
        public Officedecryptor(string rtk) : this(null, rtk) { }

        // Constructor for Officedecryptor accepting a container.
        public Officedecryptor(IContainer container) : this(container, null) { }

        // Constructor for Officedecryptor accepting container and run-time license key.
        bool rtk_pass = false;

        /// <summary>
        /// Adds itself to the container first, then builds obj with default settings, then chooses
        /// one license path. If Qyy.H() returns true, the constructor marks rtk_pass and returns,
        /// skipping every path below.
        /// </summary>
        public Officedecryptor(IContainer container, string rtk) {
            // Registering with the container lets it dispose this component along with the
            // container's other members.
            if (container != null) container.Add(this);
            // Runs before obj is created, so nothing here depends on the engine.
            sbx220w.c.L();
            try {
                // syncObj has to exist before QUs is constructed, because the same object is
                // passed in and later locked by the Fire methods.
                syncObj = new object();
                obj = new QUs(this, syncObj);
                // Uses the same calls as the FIPSMode, InputFile, OutputFile and Password setters.
                // This starts them at false and empty strings, matching their DefaultValue
                // attributes.
                obj.d(false);
                obj.Q("");
                obj.S("");
                obj.f("");
            }
            catch (zi) { }

            // When this check passes, no key is stored and LicenseManager is not consulted at all.
            if (sbx220w.Qyy.H())
            {
                rtk_pass = true;
                return;
            }
            // An explicit key is stored and checked right away, and rtk_pass is set. This way the
            // first Config, Decrypt or DoAction call does not repeat the f.L(816, ...) call.
            if (rtk != null)
            {
                #pragma warning disable 618
                this.rtk = rtk;
                sbx220w.f.L(816, typeof(Officedecryptor), rtk);
                rtk_pass = true;
                sbx220w.c.A(rtk);
                #pragma warning restore 618
            }
            else if (GetHttpContext() != null &&
                LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {

                // LicenseManager.CurrentContext is process-wide. Locking on its type keeps two
                // threads from swapping it at the same time.
                lock (typeof(LicenseManager)) {
                    // Saved so that the finally block can put the caller's context back whatever
                    // Validate does.
                    LicenseContext cc = LicenseManager.CurrentContext;

                    try {
                        // Installs an sbx220w.O as the current context for this one validation
                        // only.
                        LicenseManager.CurrentContext = new sbx220w.O();

                        // LockContext stops other code from replacing CurrentContext until it is
                        // unlocked with the same key. A LicenseException from Validate is caught
                        // below, and the License it returns is not kept.
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(Officedecryptor), this);

                    }
                    catch (System.Exception) { }
                    finally {
                        // Unlocking must come before the restore, because LicenseManager refuses
                        // to change CurrentContext while it is locked.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = cc;
                    }
                }
            }
            else {
                // Validate throws LicenseException when no valid license is found, so construction
                // fails there. On success the License is kept in lob for disposal.
                lob = LicenseManager.Validate(typeof(Officedecryptor), this);
            }
        }

        /// <summary>
        /// Releases the license first, then the engine. lob is nulled so that a repeated call does
        /// not dispose it twice, but obj keeps its reference.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        private static object httpCtx = null;
        private static object GetHttpContextBase() {
          return null;
        }

        /// <summary>
        /// Any exception during the lookup becomes null, which sends the constructor to the plain
        /// Validate branch.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the run-time license key for OfficeDecryptor.
        /// </summary>
        /// <example>Officedecryptor1.RuntimeLicense = "###-###-###-###-###"</example>
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [Category("OfficeDecryptor")]
        public string RuntimeLicense {
            // A non-empty stored key wins. Otherwise f.S(816, type, ref e) is asked for one, and
            // any exception from it leaves rtk as it was. A non-empty result is cached and passed
            // to c.A. Null is reported as "", so callers never see null.
            get {
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int e = 0;
                    #pragma warning disable 618
                    rtk = sbx220w.f.S(816, typeof(Officedecryptor), ref e);
                    #pragma warning restore 618
                }
                catch (Exception) { };
                if (!String.IsNullOrEmpty(rtk)) {
                    #pragma warning disable 618
                    sbx220w.c.A(rtk);
                    #pragma warning restore 618
                }
                return (rtk == null ? "" : rtk);
            }
            set {
                // "-" clears the key and passes "" to c.A. Null or "" is ignored and leaves the
                // current key in place. Any other value replaces the key. The setter does not
                // change rtk_pass.
                if (value == "-")
                {
                    rtk = null;
                    #pragma warning disable 618
                    sbx220w.c.A("");
                    #pragma warning restore 618
                }
                else if (value != null && value.Length > 0)
                {
                    rtk = value;
                    #pragma warning disable 618
                    sbx220w.c.A(rtk);
                    #pragma warning restore 618
                }
            }
        }

        /// <summary>
        /// MyDispose runs inside try so that base.Dispose still runs even if releasing the license
        /// or engine throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Information about the component. Click to visit the product web page.
        /// </summary>
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
        [Editor(typeof(AboutOfficedecryptorTypeEditor), typeof(UITypeEditor))]
        [ParenthesizePropertyName(true)]
        public string About { get { return "SecureBlackbox 2022 [Build 8874]"; } set { } }

        /// <summary>
        /// Allows to work with underlying SBB component.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>
        /// Request to provide decryption password during decryption.
        /// </summary>
        [Description("Request to provide decryption password during decryption.")]
        public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;

        /// <summary>
        /// Information about errors during signing.
        /// </summary>
        [Description("Information about errors during signing.")]
        public event OnErrorHandler OnError;

        /// <summary>
        /// This event notifies the application about an underlying control flow event.
        /// </summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        /// <summary>
        /// If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Windows.Forms.Control InvokeThrough { get { return invoker; } set { invoker = value; } }

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot { get { return obj.O(); } set { ((zp)obj).a(value); } }

        /// <summary>
        /// Builds the event args from obj.IP() and the raw opId, id and object. When InvokeThrough
        /// is set and off-thread, it holds syncObj, starts the handler with BeginInvoke, and calls
        /// zz.H(syncObj, 10) between IsCompleted checks until the handler is done. EndInvoke then
        /// brings a handler exception back to this thread. Any handler exception is wrapped in a zi
        /// with code -1, raised on OnError directly on the current thread, and then passed to
        /// obj.f.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                OfficedecryptorSupercoreInterceptEventArgs e = new OfficedecryptorSupercoreInterceptEventArgs();
                e.Charset = obj.IP();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult ret = invoker.BeginInvoke(OnSupercoreIntercept, this, e);
                            while (!ret.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(ret);
                        }
                    }
                    else OnSupercoreIntercept(this, e);
                }
                catch (Exception ex) {
                    zi exc = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        OfficedecryptorErrorEventArgs err = new OfficedecryptorErrorEventArgs();
                        err._ErrorCode = exc.p();
                        err._Description = exc.W();
                        OnError(this, err);
                    }
                    obj.f(exc);
                }
            }
        }

        /// <summary>
        /// cancelDecryption is a one-element in/out array. Element 0 seeds the args, and whatever
        /// the handler leaves is written back to it. An empty array throws IndexOutOfRangeException
        /// before any handler runs. With no handler attached, the array is not touched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDecryptionPasswordNeeded(bool[] cancelDecryption) {
            if (OnDecryptionPasswordNeeded != null) {
                OfficedecryptorDecryptionPasswordNeededEventArgs e = new OfficedecryptorDecryptionPasswordNeededEventArgs();
                e.Charset = obj.IP();
                e._CancelDecryption = cancelDecryption[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult ret = invoker.BeginInvoke(OnDecryptionPasswordNeeded, this, e);
                            while (!ret.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(ret);
                        }
                    }
                    else OnDecryptionPasswordNeeded(this, e);
                }
                catch (Exception ex) {
                    zi exc = new zi(ex, -1, "An unhandled error occurred in the DecryptionPasswordNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        OfficedecryptorErrorEventArgs err = new OfficedecryptorErrorEventArgs();
                        err._ErrorCode = exc.p();
                        err._Description = exc.W();
                        OnError(this, err);
                    }
                    obj.f(exc);
                }
                // Placed after the catch so that the handler's choice is copied back even when the
                // handler threw.
                cancelDecryption[0] = e._CancelDecryption;
            }
        }

        /// <summary>
        /// Same dispatch as the other Fire methods. An exception from an Error handler is passed
        /// only to obj.f and not raised on OnError again, which avoids calling back into the
        /// handler that just failed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                OfficedecryptorErrorEventArgs e = new OfficedecryptorErrorEventArgs();
                e.Charset = obj.IP();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult ret = invoker.BeginInvoke(OnError, this, e);
                            while (!ret.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(ret);
                        }
                    }
                    else OnError(this, e);
                }
                catch(Exception ex) {
                    zi exc = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.f(exc);
                }
            }
        }

        /// <summary>
        /// Passes eventID and eventParam through unchanged and reports handler exceptions the same
        /// way FireSupercoreIntercept does.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                OfficedecryptorNotificationEventArgs e = new OfficedecryptorNotificationEventArgs();
                e.Charset = obj.IP();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult ret = invoker.BeginInvoke(OnNotification, this, e);
                            while (!ret.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(ret);
                        }
                    }
                    else OnNotification(this, e);
                }
                catch (Exception ex) {
                    zi exc = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        OfficedecryptorErrorEventArgs err = new OfficedecryptorErrorEventArgs();
                        err._ErrorCode = exc.p();
                        err._Description = exc.W();
                        OnError(this, err);
                    }
                    obj.f(exc);
                }
            }
        }

        /// <summary>
        /// Defines the format of the Office document.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue(OfficedecryptorDocumentFormats.odfUnknown)]
        [Description("Defines the format of the Office document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public OfficedecryptorDocumentFormats DocumentFormat {
            // The int from QUn's J is cast straight to the enum without a range check, so a value
            // outside the listed members comes through as a bare number.
            get {
                try {
                    return (OfficedecryptorDocumentFormats)((QUn)obj).J();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Defines the type of the Office document.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue("")]
        [Description("Defines the type of the Office document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public string DocumentType {
            get {
                try {
                    // Read-only. The value comes from obj and there is no setter.
                    return obj.Y();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// The encryption algorithm used to encrypt the document.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue("")]
        [Description("The encryption algorithm used to encrypt the document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public string EncryptionAlgorithm {
            get {
                try {
                    return obj.K();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// The encryption type used to encrypt the document.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue(OfficedecryptorEncryptionTypes.oetDefault)]
        [Description("The encryption type used to encrypt the document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public OfficedecryptorEncryptionTypes EncryptionType {
            get {
                try {
                    // The int from obj.J() is cast to the enum without validation, in the same way
                    // as DocumentFormat.
                    return (OfficedecryptorEncryptionTypes)obj.J();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Reserved.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue(false)]
        [Description("Reserved.")]
        [Browsable(true)]
        public bool FIPSMode {
            get {
                try {
                    // The getter reads through the zp interface, while the setter uses the same
                    // obj.d(bool) call the constructor uses to start it at false.
                    return ((zp)obj).d();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
            set {
                try {
                    obj.d(value);
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Use this property to pass the input to component in the byte array form.
        /// </summary>
        [Category("OfficeDecryptor")]
        [Description("Use this property to pass the input to component in the byte array form.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public byte[] InputBytes {
            // The getter returns whatever QUn's i() gives, while the setter stores a copy of the
            // caller's array.
            get {
                try {
                        return ((QUn)obj).i();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
            set {
                try {
                    // The array is cloned so that later changes to the caller's array do not reach
                    // the engine. Null is passed on as null.
                    obj.O((value == null) ? null : (byte[])value.Clone());
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// The Office file to be decrypted.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue("")]
        [Description("The Office file to be decrypted.")]
        [Browsable(true)]
        public string InputFile {
            get {
                try {
                    // Starts as "" because the constructor calls the same obj.Q setter.
                    return obj.f();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
            set {
                try {
                    obj.Q(value);
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Stream containing the Office document.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue(null)]
        [Description("Stream containing the Office document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public System.IO.Stream InputStream {
            get {
                try {
                    // Read and written through obj.M and obj.n. The component does not dispose the
                    // stream.
                    return obj.M();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
            set {
                try {
                    obj.n(value);
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Use this property to read the output the component object has produced.
        /// </summary>
        [Category("OfficeDecryptor")]
        [Description("Use this property to read the output the component object has produced.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public byte[] OutputBytes {
            get {
                try {
                    // Read-only, and filled by obj. There is no setter here.
                    return obj.i();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Defines where to save the decrypted document.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue("")]
        [Description("Defines where to save the decrypted document.")]
        [Browsable(true)]
        public string OutputFile {
            get {
                try {
                    // Starts as "" through the constructor's obj.S("") call.
                    return obj.b();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
            set {
                try {
                    obj.S(value);
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// The stream where the decrypted document would be saved.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue(null)]
        [Description("The stream where the decrypted document would be saved.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public System.IO.Stream OutputStream {
            get {
                try {
                    // Passed through to obj unchanged. The component neither creates nor disposes
                    // this stream.
                    return obj.l();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
            set {
                try {
                    obj.a(value);
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// The password used for decryption.
        /// </summary>
        [Category("OfficeDecryptor")]
        [DefaultValue("")]
        [Description("The password used for decryption.")]
        [Browsable(true)]
        public string Password {
            get {
                try {
                    // Starts as "" through the constructor's obj.f("") call.
                    return obj.U();
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
            set {
                try {
                    obj.f(value);
                }
                catch (zi ex) {
                    throw new SecureBlackboxOfficedecryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Sets or retrieves a configuration setting.
        /// </summary>
        /// <param name="configurationString">A string containing the configuration command.</param>
        /// <returns>A provider-specific value that depends on the specific command or setting.</returns>
        /// <remarks>Config always returns a string result. For providers that conceptually deal with other
        /// types or that return such additional types the result simply contains a decimal, binary, or an
        /// otherwise appropriately formatted strung that represents the respective data,</remarks>
        public string Config(string configurationString) {
            // Makes the one-time f.L(816, ...) call only if the constructor did not already set
            // rtk_pass. The exact, case-sensitive string "NodeID" is answered by r.A() without
            // reaching obj. Every other string goes to zp's S.
            if (!rtk_pass) {
                sbx220w.f.L(816, typeof(Officedecryptor), rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID")
                return sbx220w.r.A();
            try {
                return ((zp)obj).S(configurationString);
            }
            catch (zi ex) {
                throw new SecureBlackboxOfficedecryptorException(ex);
            }
        }

        /// <summary>
        /// Decrypts the InputFile.
        /// </summary>
        /// <remarks>This method is designed to decrypt the Office file specified in the
        /// InputFile property.
        /// In case of success the OutputFile may contain the decrypted document.
        /// </remarks>
        public void Decrypt(){
            // Same one-time license step as Config, then a single obj.d() call. A zi from it
            // surfaces as the component's exception type.
            if (!rtk_pass) {
                sbx220w.f.L(816, typeof(Officedecryptor), rtk);
                rtk_pass = true;
            }
            try {
                obj.d();
            }
            catch (zi ex) {
                throw new SecureBlackboxOfficedecryptorException(ex);
            }
        }


        /// <summary>
        /// Invokes an external action.
        /// </summary>
        /// <param name="actionID">The external action ID.</param>
        /// <param name="actionParams">The parameters of the external action.</param>
        /// <returns>A string containing the results of the action.</returns>
        public string DoAction(string actionID, string actionParams) {
            // After the license step, passes actionID and actionParams unchanged to obj.kA and
            // returns its string.
            if (!rtk_pass) {
                sbx220w.f.L(816, typeof(Officedecryptor), rtk);
                rtk_pass = true;
            }
            try {
                return obj.kA(actionID, actionParams);
            }
            catch (zi ex) {
                throw new SecureBlackboxOfficedecryptorException(ex);
            }
        }
    }
}
