/*
 * Exposes public-key sign, verify, encrypt and decrypt as a designer-friendly component by
 * forwarding every property and operation to one inner sbx220w.mK object. The constructor builds
 * that inner object with a shared sync object and gives it initial values. It then settles a
 * runtime licence key through the first path that applies. Each operation first registers the
 * licence lazily if that has not happened yet, then calls the inner object and turns its
 * sbx220w.zi exceptions into SecureBlackboxPublickeycryptoException. Events are kept in lock-free
 * delegate fields and raised by the Fire methods, optionally through the InvokeThrough control; a
 * failing handler is reported through OnError and passed to the inner object's f method.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Drawing.Design;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// A flexible public-key cryptography component offering sign, verify, encrypt, decrypt operations.
    /// </summary>
    [DefaultEvent("OnNotification")]
    [LicenseProvider(typeof(PublickeycryptoExtraValues))]
    public class Publickeycrypto : System.ComponentModel.Component, System.IDisposable, sbx220w.mU, sbx220w.za {
        /// <summary>
        /// Acts as the key for LicenseManager.LockContext and UnlockContext, so the temporary
        /// licence context is locked and unlocked with the same object.
        /// </summary>
        private static readonly System.Object licenseManagerLock = new System.Object();

        private static System.Object httpCtx = null;

        private static System.Object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Returns httpCtx when it is set, otherwise the base lookup, and turns any exception into
        /// null; while both are null, the constructor never takes its temporary-context licence
        /// path.
        /// </summary>
        private static System.Object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Passes no container and no runtime key, so licensing falls through to the static check,
        /// the HTTP-context path or LicenseManager.Validate.
        /// </summary>
        public Publickeycrypto() : this((System.ComponentModel.IContainer) null, (string) null) {
        }

        /// <summary>
        /// Supplies an explicit runtime key, which the constructor registers straight away unless
        /// sbx220w.Qyy.H() already reports a pass.
        /// </summary>
        public Publickeycrypto(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {
        }

        public Publickeycrypto(System.ComponentModel.IContainer container) : this(container, (string) null) {
        }

        /// <summary>
        /// Records whether the licence has been registered; each operation method checks it and,
        /// while it is false, calls sbx220w.f.L with the current rtk once and then sets it.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Adding the component to a non-null container lets the container dispose it along with
        /// its other components.
        /// </summary>
        public Publickeycrypto(System.ComponentModel.IContainer container, string rtk) {
            if(container != null) {
                container.Add(this);
            }
            sbx220w.c.L();

            // An sbx220w.zi thrown while the inner object is built or set up is swallowed, so
            // construction still goes on to the licence step below.
            try {
                // The sync object is created first because it is handed to the inner object and is
                // also locked by the Fire methods while they wait for a handler run through the
                // invoker.
                syncObj = new Object();

                // The inner object receives this component, which implements sbx220w.mU and
                // sbx220w.za, together with the shared sync object.
                obj = new sbx220w.mK(this, syncObj);

                // These initial calls are the same ones the property setters make, and they match
                // the declared defaults: FIPSMode false, HashAlgorithm "SHA256", InputEncoding 0,
                // OutputEncoding 0, and an empty Scheme and SchemeParams.
                obj.d(false);

                obj.g("SHA256");

                obj.V(0);

                obj.R(0);

                obj.Q("");

                obj.O("");

            }

            catch(sbx220w.zi) {
                // do nothing
            }

            // The first matching case wins: a true sbx220w.Qyy.H() passes without a key; an
            // explicit rtk is stored, registered and handed to sbx220w.c.A; a runtime HTTP context
            // validates under a temporary context; anything else falls back to
            // LicenseManager.Validate.
            if(sbx220w.Qyy.H()) {
                rtk_pass = true;
            }
            else {
                if(rtk != null) {
                    this.rtk = rtk;
                    // This is the same registration call that the operation methods make lazily
                    // while rtk_pass is false.
                    sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                    rtk_pass = true;
                    sbx220w.c.A(rtk);
                }
                else if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                    // Locking on the LicenseManager type keeps instances built at the same time in
                    // this path from swapping CurrentContext over each other.
                    lock(typeof(System.ComponentModel.LicenseManager)) {
                        // The current context is saved so the finally block can put it back even
                        // when Validate throws.
                        System.ComponentModel.LicenseContext tmpContext = System.ComponentModel.LicenseManager.CurrentContext;
                        try {
                            System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
                            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                            // The result is discarded and any failure is swallowed, so on this
                            // path lob stays null and rtk_pass stays false; the first operation
                            // then makes the lazy registration call with a null rtk.
                            System.ComponentModel.LicenseManager.Validate(typeof(Publickeycrypto), this);
                        }
                        catch(Exception) {
                            // do nothing
                        }
                        finally {
                            // The context is unlocked before it is restored, because
                            // LicenseManager refuses to set CurrentContext while it is locked.
                            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                            System.ComponentModel.LicenseManager.CurrentContext = tmpContext;
                        }
                    }
                }
                else {
                    // LicenseManager.Validate throws LicenseException when no valid licence is
                    // found, and nothing here catches it, so the constructor fails; a License that
                    // is returned is kept for disposal.
                    lob = System.ComponentModel.LicenseManager.Validate(typeof(Publickeycrypto), this);
                }
            }
        }

        /// <summary>
        /// Every property and method forwards to this inner object; the constructor creates it and
        /// MyDispose disposes it.
        /// </summary>
        private sbx220w.mK obj;

        [BrowsableAttribute(false)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        public string RuntimeLicense {
            // A cached non-empty key is returned at once; otherwise sbx220w.f.S is asked with the
            // constant 405, its ref output is ignored and any failure is swallowed, and a
            // non-empty answer is cached and handed to sbx220w.c.A; null becomes "".
            get {
                if(this.rtk != null && this.rtk.Length > 0) return this.rtk;
                try {
                    int rtk_int = 0;
                    this.rtk = sbx220w.f.S(405, typeof(Publickeycrypto), ref rtk_int);
                }
                catch {
                    // do nothing
                }
                if(!String.IsNullOrEmpty(this.rtk)) {
                    sbx220w.c.A(this.rtk);
                }
                return this.rtk == null ? "" : this.rtk;
            }
            // "-" clears the cached key and hands an empty string to sbx220w.c.A, so the next get
            // asks sbx220w.f.S again; null or "" is ignored and keeps the previous key; any other
            // value is cached and handed on.
            set {
                if(value == "-") {
                    this.rtk = null;
                    sbx220w.c.A(""); return;
                }
                if(value != null && value.Length > 0) {
                    this.rtk = value;
                    sbx220w.c.A(this.rtk);
                }
            }
        }

        /// <summary>
        /// Holds the runtime key, which may be null; the operation methods also pass it to the lazy
        /// registration call.
        /// </summary>
        private string rtk;

        /// <summary>
        /// Set only by the LicenseManager.Validate fallback in the constructor; MyDispose disposes
        /// it and clears it.
        /// </summary>
        private System.ComponentModel.License lob = null;

        /// <summary>
        /// MyDispose runs whatever the disposing flag is, and the finally block makes sure
        /// base.Dispose still runs when releasing the inner resources throws.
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
        /// lob is set to null so a second Dispose does not dispose it again, but obj keeps its
        /// reference, so a repeated Dispose calls obj.Dispose again.
        /// </summary>
        private void MyDispose() {
            if(lob != null) {
                lob.Dispose();
                lob = null;
            }

            if(obj != null) obj.Dispose();
        }

        [CategoryAttribute("About")]
        [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        [DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
        [EditorAttribute(typeof(AboutPublickeycryptoTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string About {
            // The getter returns a fixed build string and the setter ignores its value, so the
            // property can appear in the designer with its custom editor without being changeable.
            get {
                return "SecureBlackbox 2022 [Build 8874]";
            }

            set {
            }
        }

        public delegate void OnSupercoreInterceptHandler(object sender, PublickeycryptoSupercoreInterceptEventArgs e);

        /// <summary>
        /// Holds the intercept handlers; add and remove read the field, build the new delegate and
        /// retry with CompareExchange if another thread changed the field in between, so concurrent
        /// subscriptions are not lost and no lock is needed.
        /// </summary>
        private OnSupercoreInterceptHandler arm;
        [DescriptionAttribute("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept {
            add {
                OnSupercoreInterceptHandler a;
                OnSupercoreInterceptHandler b;
                do {
                    a = arm;
                    b = (OnSupercoreInterceptHandler)Delegate.Combine(a, value);
                } while(((object)System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref arm, ((OnSupercoreInterceptHandler)b), a)) != ((object)a));
            }

            remove {
                OnSupercoreInterceptHandler a;
                OnSupercoreInterceptHandler b;
                do {
                    a = arm;
                    b = (OnSupercoreInterceptHandler)Delegate.Remove(a, value);
                } while(((object)System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref arm, ((OnSupercoreInterceptHandler)b), a)) != ((object)a));
            }
        }

        /// <summary>
        /// Does nothing without subscribers. The args carry the charset taken from obj.IP(). When
        /// InvokeThrough is set and needs marshalling, the handler runs on the control's thread
        /// while the caller holds syncObj and calls sbx220w.zz.H(syncObj, 10) until the async
        /// result completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
            if(arm != null) {
                PublickeycryptoSupercoreInterceptEventArgs e = new PublickeycryptoSupercoreInterceptEventArgs();

                e.Charset = obj.IP();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    if(invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(arm, new object[] {this, e});
                            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                            // EndInvoke rethrows an exception raised by the handler on the
                            // control's thread, so it reaches the catch below just as a direct
                            // call would.
                            invoker.EndInvoke(ar);
                        }
                    }

                    else arm(this, e);
                } catch(Exception e1) {
                    // A handler failure is wrapped with code -1 and a message naming the event,
                    // reported to OnError if anyone subscribes, and then passed to the inner
                    // object's f method.
                    sbx220w.zi ex = new sbx220w.zi(e1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e1.Message);
                    if(arn != null) {
                        PublickeycryptoErrorEventArgs e2 = new PublickeycryptoErrorEventArgs();
                        e2._ErrorCode = ex.p();
                        e2._Description = ex.W();
                        // The error handlers are called directly rather than through FireError, so
                        // they are not marshalled, their Charset stays null, and an exception they
                        // throw here escapes this method.
                        arn(this, e2);
                    }

                    obj.f(ex);
                }
            }
        }

        public delegate void OnErrorHandler(object sender, PublickeycryptoErrorEventArgs e);
        /// <summary>
        /// Holds the error handlers and uses the same compare-exchange add and remove loop as the
        /// intercept event.
        /// </summary>
        private OnErrorHandler arn;
        [DescriptionAttribute("Reports error information during a crypto operation.")]
        public event OnErrorHandler OnError {
            add {
                OnErrorHandler a;
                OnErrorHandler b;
                do {
                    a = arn;
                    b = (OnErrorHandler)Delegate.Combine(a, value);
                } while(((object)System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref arn, ((OnErrorHandler)b), a)) != ((object)a));
            }

            remove {
                OnErrorHandler a;
                OnErrorHandler b;
                do {
                    a = arn;
                    b = (OnErrorHandler)Delegate.Remove(a, value);
                } while(((object)System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref arn, ((OnErrorHandler)b), a)) != ((object)a));
            }
        }

        /// <summary>
        /// Uses the same dispatch as FireSupercoreIntercept, except that a failing error handler is
        /// only wrapped and passed to the inner object's f method and is not raised again through
        /// OnError.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if(arn != null) {
                PublickeycryptoErrorEventArgs e = new PublickeycryptoErrorEventArgs();

                e.Charset = obj.IP();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if(invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(arn, new object[] {this, e});
                            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }

                    else arn(this, e);
                } catch(Exception e1) {
                    sbx220w.zi ex = new sbx220w.zi(e1, -1, "An unhandled error occurred in the Error event handler: " + e1.Message);
                    obj.f(ex);
                }
            }
        }

        public delegate void OnNotificationHandler(object sender, PublickeycryptoNotificationEventArgs e);
        /// <summary>
        /// Holds the notification handlers and uses the same compare-exchange add and remove loop.
        /// </summary>
        private OnNotificationHandler aro;
        [DescriptionAttribute("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification {
            add {
                OnNotificationHandler a;
                OnNotificationHandler b;
                do {
                    a = aro;
                    b = (OnNotificationHandler)Delegate.Combine(a, value);
                } while(((object)System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref aro, ((OnNotificationHandler)b), a)) != ((object)a));
            }

            remove {
                OnNotificationHandler a;
                OnNotificationHandler b;
                do {
                    a = aro;
                    b = (OnNotificationHandler)Delegate.Remove(a, value);
                } while(((object)System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref aro, ((OnNotificationHandler)b), a)) != ((object)a));
            }
        }

        /// <summary>
        /// Dispatches the same way as FireSupercoreIntercept, including the direct OnError report
        /// and the call to obj.f when a handler throws.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if(aro != null) {
                PublickeycryptoNotificationEventArgs e = new PublickeycryptoNotificationEventArgs();

                e.Charset = obj.IP();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    if(invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(aro, new object[] {this, e});
                            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    }

                    else aro(this, e);
                } catch(Exception e1) {
                    sbx220w.zi ex = new sbx220w.zi(e1, -1, "An unhandled error occurred in the Notification event handler: " + e1.Message);
                    if(arn != null) {
                        PublickeycryptoErrorEventArgs e2 = new PublickeycryptoErrorEventArgs();
                        e2._ErrorCode = ex.p();
                        e2._Description = ex.W();
                        arn(this, e2);
                    }

                    obj.f(ex);
                }
            }
        }

        /// <summary>
        /// This object is shared with the inner object and locked while a marshalled handler runs.
        /// </summary>
        private object syncObj;

        /// <summary>
        /// While this is null, handlers run on whatever thread calls the Fire method.
        /// </summary>
        private Control invoker;
        [DefaultValue(null)]
        [DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
        public Control InvokeThrough {
            get {
                return invoker;
            }

            set {
                invoker = value;
            }
        }

        [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SyncRoot {
            // Nothing is stored here; both get and set go to the inner object viewed as
            // sbx220w.zp.
            get {
                return ((sbx220w.zp)obj).O();
            }

            set {
                ((sbx220w.zp)obj).a(value);
            }
        }

        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("Provides a container for JSON settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        public JWSettings JsonDetails {
            // Each read builds a new JWSettings around the object that obj.x() returns, or returns
            // null when that object is null.
            get {
                try {
                    sbx220w.mG settings = obj.x();
                    return settings == null ? null : new nsoftware.SecureBlackbox.JWSettings(settings);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        /// <summary>
        /// This always returns false, so the designer never writes JsonDetails despite its Content
        /// serialization attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeJsonDetails() {
            return false;
        }

        [Browsable(false)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("The key to employ for the crypto operation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CryptoKey Key {
            // Each read wraps the inner object's current value in a new CryptoKey, so two reads
            // give distinct wrapper instances.
            get {
                try {
                    sbx220w.sD val = obj.W();
                    return val == null ? null : new nsoftware.SecureBlackbox.CryptoKey(val);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    // A null key is passed through as null; any other key goes in through Unwrap.
                    obj.C(value == null ? null : value.Unwrap());
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        /// <summary>
        /// This reads Key, so it can throw SecureBlackboxPublickeycryptoException when the inner
        /// object fails.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeKey() {
            return (Key != null);
        }

        [Browsable(false)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("Returns true if the crypto object can be used for encryption.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [DefaultValue(false)]
        public bool CanEncrypt {
            // The value is asked from the inner object on every read and is not cached here.
            get {
                try {
                    return obj.Q();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(false)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("Returns true if the crypto object is capable of data signing.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [DefaultValue(false)]
        public bool CanSign {
            // Like CanEncrypt, the value is read from the inner object each time and is not
            // cached.
            get {
                try {
                    return obj.Z();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(true)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("Reserved.")]
        [DefaultValue(false)]
        public bool FIPSMode {
            get {
                try {
                    // The setter sends its value through the same call the constructor uses to set
                    // the initial false.
                    return obj.d();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    obj.d(value);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(true)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("The hash algorithm to be used during the crypto operation.")]
        [DefaultValue("SHA256")]
        public string HashAlgorithm {
            get {
                try {
                    // The setter sends its value through the same call the constructor uses to set
                    // "SHA256".
                    return obj.M();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    obj.g(value);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(true)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("The encoding to apply to the input data.")]
        [DefaultValue(PublickeycryptoInputEncodings.cetDefault)]
        public PublickeycryptoInputEncodings InputEncoding {
            get {
                try {
                    // The inner integer is cast to the enum without a range check, so an
                    // out-of-range number comes back as an unnamed enum value.
                    return (PublickeycryptoInputEncodings)(obj.H());
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    // The enum goes to the inner object as its underlying integer; cetDefault
                    // corresponds to the 0 that the constructor sets.
                    obj.V((int)value);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(false)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("Indicates whether the input data contains the hash or the actual data.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        public bool InputIsHash {
            get {
                try {
                    // The value is read from the inner object and is not kept in a field here.
                    return obj.U();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    obj.n(value);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(true)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("The encoding type to apply to the output data.")]
        [DefaultValue(PublickeycryptoOutputEncodings.cetDefault)]
        public PublickeycryptoOutputEncodings OutputEncoding {
            get {
                try {
                    // Uses the same unchecked integer cast as InputEncoding; the constructor
                    // starts it at 0.
                    return (PublickeycryptoOutputEncodings)(obj.S());
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    obj.R((int)value);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(true)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("The algorithm scheme to use.")]
        [DefaultValue("")]
        public string Scheme {
            get {
                try {
                    // The constructor starts this at "" through the same call the setter uses.
                    return obj.Y();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    obj.Q(value);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(true)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DescriptionAttribute("The algorithm scheme parameters to employ.")]
        [DefaultValue("")]
        public string SchemeParams {
            get {
                try {
                    // The constructor starts this at "" through the same call the setter uses.
                    return obj.V();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }

            set {
                try {
                    obj.O(value);
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        [Browsable(false)]
        [CategoryAttribute("PublicKeyCrypto")]
        [DefaultValue(PublickeycryptoSignatureValidationResults.svtValid)]
        [DescriptionAttribute("The signature validation result.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public PublickeycryptoSignatureValidationResults SignatureValidationResult {
            get {
                try {
                    // The value is read from the inner object on each access; nothing in this
                    // class resets it between operations.
                    return (PublickeycryptoSignatureValidationResults)obj.l();
                }

                catch(sbx220w.zi ex) {
                    throw new SecureBlackboxPublickeycryptoException(ex);
                }
            }
        }

        /// <summary>
        /// Registers the licence lazily like the operation methods. An exact, case-sensitive
        /// "NodeID" is answered by sbx220w.r.A() without the inner object; any other string goes to
        /// the inner object as sbx220w.zp.
        /// </summary>
        public string Config(string configurationString) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            if(configurationString == "NodeID")
                return sbx220w.r.A();
            try {
                return ((sbx220w.zp)obj).S(configurationString);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Every operation below starts the same way: it registers the licence once if rtk_pass is
        /// false, forwards to the inner object and rethrows sbx220w.zi as
        /// SecureBlackboxPublickeycryptoException; other exception types pass through unchanged.
        /// </summary>
        public byte[] Decrypt(byte[] buffer) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                return obj.x(buffer);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Both paths are passed unchanged to the inner object; opening and writing the files
        /// happen there.
        /// </summary>
        public void DecryptFile(string sourceFile, string destFile) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.V(sourceFile, destFile);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Both streams are handed over as they are; this method neither disposes nor rewinds them.
        /// </summary>
        public void DecryptStream(System.IO.Stream sourceStream, System.IO.Stream destStream) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.H(sourceStream, destStream);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Forwards both strings and returns the inner object's string reply unchanged.
        /// </summary>
        public string DoAction(string actionID, string actionParams) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                return obj.kA(actionID, actionParams);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// The input array is passed straight to the inner object and its result is returned as is.
        /// </summary>
        public byte[] Encrypt(byte[] buffer) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                return obj.a(buffer);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        public void EncryptFile(string sourceFile, string destFile) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.p(sourceFile, destFile);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        public void EncryptStream(System.IO.Stream sourceStream, System.IO.Stream destStream) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.K(sourceStream, destStream);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// The detached flag is passed on unchanged to the inner call.
        /// </summary>
        public byte[] Sign(byte[] buffer, bool detached) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                return obj.U(buffer, detached);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Works like Sign but goes from one file path to another, passing detached through.
        /// </summary>
        public void SignFile(string sourceFile, string destFile, bool detached) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.y(sourceFile, destFile, detached);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Works like Sign but goes from stream to stream, passing detached through; the caller
        /// keeps ownership of both streams.
        /// </summary>
        public void SignStream(System.IO.Stream sourceStream, System.IO.Stream destStream, bool detached) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.Q(sourceStream, destStream, detached);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Returns whatever array the inner verification call produces.
        /// </summary>
        public byte[] Verify(byte[] buffer) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                return obj.E(buffer);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Passes the data and the signature as two separate arrays and returns nothing to the
        /// caller.
        /// </summary>
        public void VerifyDetached(byte[] signedData, byte[] signature) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.W(signedData, signature);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Passes the data file path and the signature file path as they are, in that order.
        /// </summary>
        public void VerifyDetachedFile(string signedDataFile, string signatureFile) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.a(signedDataFile, signatureFile);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Passes the data stream and the signature stream, in that order, without disposing them.
        /// </summary>
        public void VerifyDetachedStream(System.IO.Stream signedDataStream, System.IO.Stream signatureStream) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.M(signedDataStream, signatureStream);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// Passes the source and destination paths to the inner object as they are.
        /// </summary>
        public void VerifyFile(string sourceFile, string destFile) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.g(sourceFile, destFile);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }

        /// <summary>
        /// This call has the same method name as SignStream's inner call but takes two arguments
        /// instead of three.
        /// </summary>
        public void VerifyStream(System.IO.Stream sourceStream, System.IO.Stream destStream) {
            if(!rtk_pass) {
                sbx220w.f.L(405, typeof(Publickeycrypto), rtk);
                rtk_pass = true;
            }
            try {
                obj.Q(sourceStream, destStream);
            } catch(sbx220w.zi ex) {
                throw new SecureBlackboxPublickeycryptoException(ex);
            }
        }
    }

    #region [Shortname] Exception
    [ComVisible(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SecureBlackboxPublickeycryptoException : SecureBlackboxException {
        public SecureBlackboxPublickeycryptoException() : base() { }
        public SecureBlackboxPublickeycryptoException(string message) : base(message) { }
        /// <summary>
        /// Keeps the inner exception's message and takes the code from its p method.
        /// </summary>
        public SecureBlackboxPublickeycryptoException(sbx220w.zi exc) : base(exc.Message, exc.p()) { }
    }
    #endregion

    #region [Shortname] EventArgs
    // Publickeycrypto OnError event args.
    public class PublickeycryptoErrorEventArgs : System.EventArgs {
        /// <summary>
        /// The Fire methods fill the public underscore fields directly, and the properties give
        /// handlers a read-only view of them.
        /// </summary>
        public int ErrorCode { get { return _ErrorCode; } }
        public int _ErrorCode;

        public string Description { get { return _Description; } }
        public string _Description;

        /// <summary>
        /// Set from obj.IP() in FireError, but left null when the error is raised directly by
        /// FireSupercoreIntercept or FireNotification.
        /// </summary>
        public string Charset;
    }

    // Publickeycrypto OnNotification event args.
    public class PublickeycryptoNotificationEventArgs : System.EventArgs {
        public string EventID { get { return _EventID; } }
        public string _EventID;

        public string EventParam { get { return _EventParam; } }
        public string _EventParam;

        public string Charset;
    }

    // Publickeycrypto OnSupercoreIntercept event args.
    public class PublickeycryptoSupercoreInterceptEventArgs : System.EventArgs {
        /// <summary>
        /// FireSupercoreIntercept fills these fields from its opId, id and sbbObj arguments.
        /// </summary>
        public int OpId { get { return _opId; } }
        public int _opId;

        public string Id { get { return _id; } }
        public string _id;

        public object sbbObj { get { return _obj; } }
        public object _obj;

        public string Charset;
    }

    #endregion

}
