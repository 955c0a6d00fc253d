using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using sbx220w;

namespace nsoftware.SecureBlackbox {
    [ComVisible(false)]
    public class AboutSshclientTypeEditor : n {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return X(917, context, provider, value); } }

    /// <summary> The Sshkeymanager component is a tool for SSH identities and is useful for generating keys and certificates, and importing and exporting them in various formats. </summary>
    [LicenseProvider(typeof(SshkeymanagerExtraValues)), DefaultEvent("OnNotification")]
    public class Sshkeymanager : Component, IDisposable, DQ, za  {

        #region | members |

        /// <summary>
        /// Key object for LicenseManager.LockContext; it is static so every instance uses the same
        /// key.
        /// </summary>
        readonly static object licenseManagerLock = new object();

        static object httpCtx = null;

        private static object GetHttpContextBase() { return null; }

        /// <summary>
        /// Any exception while probing for a web context is treated as no context, which selects
        /// the plain LicenseManager.Validate path.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? (object)(GetHttpContextBase());
            } catch { return null; }
        }

        Dn obj;
        /// <summary>
        /// Shared with Dn, and held by a Fire method for the whole time a handler runs on the
        /// InvokeThrough control.
        /// </summary>
        object syncObj; // synchronization object
        bool rtk_pass = false;

        string rtk; // runtime license key
        License lob;
    #endregion

        #region | constructor / destructor  |


        /// <exclude/>
        public Sshkeymanager() : this(null, null) { }

        /// <exclude/>
        public Sshkeymanager(string rtk) : this(null, rtk) { }

        /// <exclude/>
        public Sshkeymanager(IContainer container) : this(container, null) { }

        /// <exclude/>
        public Sshkeymanager(IContainer container, string rtk) {
            // The component is added to the container before anything can fail, so the container
            // disposes it even if initialisation is incomplete.
            if (container != null) container.Add(this);
            c.L();

            try {
                syncObj = new object();
                obj = new Dn(this, syncObj);
                // Initialisation errors of type zi are swallowed, so the constructor does not
                // throw for them; later calls surface such failures instead.
                obj.d(false);
            } catch (zi) { } // we can do nothing here

            if (Qyy.H()) {
                rtk_pass = true;
            } else {

            // A key passed to the constructor is pushed at once and marks rtk_pass, so later
            // method calls skip their own push.
            if (rtk != null) {
                // If we got the runtime key through constructor, push it down to the class.
                // Otherwise the class will check its shared registry, and then config setting
                this.rtk = rtk;
                f.L(603, typeof(Sshkeymanager), rtk);
                rtk_pass = true;
                c.A(rtk);
            } else {

                if  (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {

                // ASP.NET context: there's no other means to get the context of the user, so going an old-fashioned way...

                lock (typeof(LicenseManager)) {
                // The process-wide licence context is swapped for the web case, so the original is
                // saved first and always restored in the finally below. The lock on
                // typeof(LicenseManager) keeps two threads from interleaving the swap and restore.
                LicenseContext CurrentContext = LicenseManager.CurrentContext;
                try {
                    LicenseManager.CurrentContext = new O();
                    // LockContext and UnlockContext must receive the same licenseManagerLock
                    // instance, or the unlock fails and the context stays locked.
                    LicenseManager.LockContext(licenseManagerLock);
                    try {
                        LicenseManager.Validate(typeof(Sshkeymanager), this);
                    } finally {
                        LicenseManager.UnlockContext(licenseManagerLock);
                    }
                } catch (Exception) {;} finally {
                    LicenseManager.CurrentContext = CurrentContext;
                } }

                } else {
                    // Outside the web case, Validate throws LicenseException when no valid licence
                    // is found, which fails the constructor. The returned License is kept so
                    // Dispose can release it.
                    lob = LicenseManager.Validate(typeof(Sshkeymanager), this);
                }}}
        }

        /// <summary> Disposes the Sshkeymanager component </summary>
        protected override void Dispose(bool disposing) {
            // base.Dispose runs even if MyDispose throws.
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        void MyDispose() {
            // lob is cleared after disposal so a repeated Dispose does not dispose it again.
            if (lob != null) { lob.Dispose(); lob = null; }
            if(obj != null) obj.Dispose();
        }

        /// <summary>
        /// Returns the about string. Click on the property value to visit the product web page.
        /// </summary>
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page."), DefaultValue("SecureBlackbox 2022 - www.nsoftware.example")]
        [Editor(typeof(AboutSshkeymanagerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string About { get { return "SecureBlackbox 2022 [Build 8874]"; } set {}
    }
        #endregion

        #region | events declaration |

        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [Description("Runtime license key (derived automatically from the development license)."), Category("SSHKeyManager"), DesignerSerializationVisibility (DesignerSerializationVisibility.Content), Browsable(false), DefaultValue("")]
        public string RuntimeLicense { get { if (rtk != null && rtk.Length > 0) return rtk; else { try {
            // A non-empty cached key is returned as is; otherwise the key is looked up, and a
            // failed lookup leaves rtk null. The getter returns "" rather than null.
            int restoration = (0);
            rtk  = f.S(603, typeof(Sshkeymanager), ref restoration); } catch (Exception) { }
            if (!string.IsNullOrEmpty(rtk)) {
                // Setting "-" clears the key, null or "" is ignored, and any other value replaces
                // it.
                c.A(rtk); } return rtk == null ? "" : rtk; }} set { if (value == "-") { rtk = null; c.A(""); } else if (value != null && value.Length > 0) { rtk = value; c.A(rtk); } } }

        /// <exclude/>
        public delegate void OnSupercoreInterceptHandler(object sender, SshkeymanagerSupercoreInterceptEventArgs e);

        /// <summary>
        /// Allows to work with underlying SBB component.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <exclude/>
        public delegate void OnErrorHandler(object sender, SshkeymanagerErrorEventArgs e);

        /// <summary>
        /// Information about errors during SSH key management.
        /// </summary>
        [Description("Information about errors during SSH key management.")]
        public event OnErrorHandler OnError;

        /// <exclude/>
        public delegate void OnNotificationHandler(object sender, SshkeymanagerNotificationEventArgs e);

        /// <summary>
        /// This event notifies the application about an underlying control flow event.
        /// </summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        /// <summary>
        /// When null, or when InvokeRequired is false, handlers run synchronously on the thread
        /// that raised the event.
        /// </summary>
        Control invoker;

        /// <summary> If set to a valid Control, all event calls are synchronized through it.</summary>
        [Description("If set to a valid Control, all event calls are synchronized through it."), Browsable(true), DefaultValue(null)]
        public Control InvokeThrough { get { return invoker; } set { invoker = value; } }

        /// <summary> Gets or sets an object that can be used to synchronize access to this component. </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot { get { return obj.O(); } set { obj.a(value); } }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            // With no subscribers, no event arguments are built and nothing is marshalled.
            if (OnSupercoreIntercept != null) {
                SshkeymanagerSupercoreInterceptEventArgs e = new SshkeymanagerSupercoreInterceptEventArgs();
                e.Charset = obj.IP();
  	            e._opId = opId;
  	            e._id = id;
  	            e._obj = sbbObj;
                try {
                    // BeginInvoke queues the handler on the control's thread while this thread
                    // keeps holding syncObj and loops until the call completes. EndInvoke then
                    // rethrows any exception the handler raised, so it reaches the catch below
                    // just as it would on the direct path.
                    if (invoker != null && invoker.InvokeRequired) { lock (syncObj) { IAsyncResult result = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{this, e}); while (!result.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(result); } }
                    else OnSupercoreIntercept(this, e);
                } catch (Exception caught) { zi extractedException = new zi(caught, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "  + caught.Message);
                    if (OnError != null) { SshkeymanagerErrorEventArgs errorArgs = new SshkeymanagerErrorEventArgs();
                    errorArgs._ErrorCode  = extractedException.p();
                    errorArgs._Description  = extractedException.W();
                    OnError(this, errorArgs); }
                obj.f(extractedException);
                }
            }
        }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                SshkeymanagerErrorEventArgs e = new SshkeymanagerErrorEventArgs();
                e.Charset = obj.IP();
  	            e._ErrorCode = errorCode;
  	            e._Description = description;
                try {
                    // Same marshalling pattern as FireSupercoreIntercept: hold syncObj and poll
                    // until the UI thread has run the handler, then EndInvoke to collect its
                    // exception.
                    if (invoker != null && invoker.InvokeRequired) { lock (syncObj) { IAsyncResult result = invoker.BeginInvoke(OnError, new object[]{this, e}); while (!result.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(result); } }
                    else OnError(this, e);
                } catch (Exception caught) { zi extractedException = new zi(caught, -1, "An unhandled error occurred in the Error event handler: "  + caught.Message);
                obj.f(extractedException);
                }
            }
        }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                SshkeymanagerNotificationEventArgs e = new SshkeymanagerNotificationEventArgs();
                e.Charset = obj.IP();
  	            e._EventID = eventID;
  	            e._EventParam = eventParam;
                try {
                    // Same marshalling and polling as the other Fire methods. Without EndInvoke,
                    // exceptions from a marshalled handler would be lost.
                    if (invoker != null && invoker.InvokeRequired) { lock (syncObj) { IAsyncResult result = invoker.BeginInvoke(OnNotification, new object[]{this, e}); while (!result.IsCompleted) zz.H(syncObj, 10); invoker.EndInvoke(result); } }
                    else OnNotification(this, e);
                } catch (Exception caught) { zi extractedException = new zi(caught, -1, "An unhandled error occurred in the Notification event handler: "  + caught.Message);
                    if (OnError != null) { SshkeymanagerErrorEventArgs errorArgs = new SshkeymanagerErrorEventArgs();
                    errorArgs._ErrorCode  = extractedException.p();
                    errorArgs._Description  = extractedException.W();
                    OnError(this, errorArgs); }
                obj.f(extractedException);
                }
            }
        }

        #endregion

        #region | events wrappers and properties |


        /// <summary> A container for the certificate object. </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Category("SSHKeyManager"), Description("A container for the certificate object.")]
        public Certificate Certificate { get { try {
                // Each read builds a new Certificate wrapper around the current inner object, or
                // returns null when none is set. Internal zi errors surface as
                // SecureBlackboxSshkeymanagerException.
                Qnc retVal = obj.b();
                return retVal != null ? new Certificate(retVal) : (Certificate) null;
                } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }
            set {
                try {
            // Assigning null clears the certificate held by the component.
            obj.S((value != null) ? value.Unwrap() : null);
                } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } } }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeCertificate() {
            // The designer persists the property only when a certificate is present. Reading it
            // here can throw the same exception as the getter.
            return Certificate != null;
        }

        /// <summary> The key object that the manager is currently working with. </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("SSHKeyManager"), Browsable(false), Description("The key object that the manager is currently working with.")]
        public CryptoKey CryptoKey { get { try {
                // Each read returns a fresh wrapper, or null when no key object is held.
                sD retVal = obj.H();
                return retVal != null ? new CryptoKey(retVal) : (CryptoKey) null;
                } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }
            set {
                try {
            obj.C((value != null) ? value.Unwrap() : null);
                } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } } }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeCryptoKey() {
            return CryptoKey != null;
        }

        /// <summary> The key which is currently being processed. </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Category("SSHKeyManager"), Description("The key which is currently being processed.")]
        public SSHKey Key { get { try {
                // Each read returns a fresh wrapper, or null when no key is loaded. Assigning null
                // clears the key.
                xz retVal = obj.x();
                return retVal != null ? new SSHKey(retVal) : (SSHKey) null;
                } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }
            set {
                try {
            obj.R((value != null) ? value.Unwrap() : null);
                } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } } }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeKey() {
            return Key != null;
        }

        /// <summary> Reserved. </summary>
        [DefaultValue(false), Browsable(true), Category("SSHKeyManager"), Description("Reserved.")]
        public bool FIPSMode { get { try { return obj.d(); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }
            set { try { obj.d(value); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } } }
        #endregion

        #region | methods wrappers |

        /// <summary> Queries or sets configuration settings of the component. </summary>
        public string Config(string configurationString) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } if (configurationString == "NodeID") return r.A(); else { try { return ((zp)obj).S(configurationString); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } } }

        /// <summary> Invokes the specified action. </summary>
        public string DoAction(string actionID, string actionParams) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { return obj.kA(actionID, actionParams); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Exports a key into a byte array. </summary>
        public byte[] ExportBytes(int keyType, string password) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { return obj.V(keyType, password); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Exports a key to the certificate object. </summary>
        public void ExportToCert() { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.t(); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Exports a key to the CryptoKey object. </summary>
        public void ExportToCryptoKey() { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.f(); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Exports a key to a file on disk. </summary>
        public void ExportToFile(int keyType, string path, string password) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.A(keyType, path, password); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Exports a key to a stream. </summary>
        public void ExportToStream(int keyType, System.IO.Stream stream, string password) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.V(keyType, stream, password); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Generates a new private/public key pair. </summary>
        public void Generate(string keyAlgorithm, string scheme, string schemeParams, int keyBits) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.m(keyAlgorithm, scheme, schemeParams, keyBits); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Reads a key parameter. </summary>
        public byte[] GetKeyParam(string name) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { return obj.x(name); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Reads a key parameter in string form. </summary>
        public string GetKeyParamStr(string name) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { return obj.E(name); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Imports a key from a byte array. </summary>
        public void ImportBytes(byte[] bytes, string password) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.R(bytes, password); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Imports a key from a certificate object. </summary>
        public void ImportFromCert() { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.l(); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Imports a key from a crypto key object. </summary>
        public void ImportFromCryptoKey() { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.W(); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Imports a key from a file on disk. </summary>
        public void ImportFromFile(string path, string password) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.J(path, password); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Imports a key from a stream. </summary>
        public void ImportFromStream(System.IO.Stream stream, string password) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.Y(stream, password); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Sets a key parameter. </summary>
        public void SetKeyParam(string name, byte[] value) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.K(name, value); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        /// <summary> Sets a key parameter in string form. </summary>
        public void SetKeyParamStr(string name, string valueStr) { if (!rtk_pass) { f.L(603, typeof(Sshkeymanager), rtk); rtk_pass = true; } try { obj.S(name, valueStr); } catch (zi ex) { throw new SecureBlackboxSshkeymanagerException(ex); } }

        #endregion

    } // end of Sshkeymanager class

[ComVisible(false)]
public class AboutSshkeymanagerTypeEditor : n {
    /// <summary>
    /// Uses the same identifier 603 that Sshkeymanager passes in its licence calls.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return X(603, context, provider, value); } }
}
