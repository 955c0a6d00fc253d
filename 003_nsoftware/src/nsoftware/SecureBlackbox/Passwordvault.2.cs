/*
 * Exposes a password vault as a Windows Forms component by forwarding the vault properties and
 * operations to an inner sbx220w.sp held in obj, and rethrowing any sbx220w.zi it raises as
 * SecureBlackboxPasswordvaultException. The constructor builds obj around this component and the
 * shared syncObj, then settles licensing along one of four paths. The rtk_pass flag makes the
 * first public operation call sbx220w.f.L when the constructor did not. The Fire methods, hidden
 * from the editor, build event arguments and run each handler either inline or on the
 * InvokeThrough control's thread while holding syncObj, sending handler exceptions to OnError and
 * to obj.f. Dispose releases the kept License and obj.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using sbx220w;

    /// <summary>
    /// Component whose license is checked through PasswordvaultExtraValues by
    /// LicenseManager.Validate, with OnNotification as the event the designer opens by default.
    /// </summary>
    [LicenseProvider(typeof(PasswordvaultExtraValues))]
    [DefaultEvent("OnNotification")]
    public class Passwordvault : Component, IDisposable, sbx220w.sH, sbx220w.za {

        /// <summary>
        /// Inner instance behind every vault property and operation below; created in the
        /// constructor and disposed in MyDispose.
        /// </summary>
        private sbx220w.sp obj;
        /// <summary>
        /// Lock created once per component and handed to obj; each Fire method holds it while it
        /// waits for a handler marshalled onto the InvokeThrough control.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key from the constructor or the RuntimeLicense setter, or fetched lazily by the
        /// RuntimeLicense getter; null while none is known.
        /// </summary>
        private string rtk;

        /// <summary>
        /// License kept only when the constructor takes the plain LicenseManager.Validate path; on
        /// the other paths it stays null.
        /// </summary>
        private License lob;

        /// <summary>
        /// Control through which event handlers are marshalled; null means handlers run on the
        /// thread that raises the event.
        /// </summary>
        private Control invoker;

        /// <summary>
        /// Owner key for LicenseManager.LockContext and UnlockContext, so that only this class can
        /// release the temporary context it installs during validation.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        #region HttpContext
        /// <summary>
        /// Cached context object; while it is null, GetHttpContext falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Returns null, so GetHttpContext yields whatever httpCtx holds.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Turns any exception into null, so choosing a licensing branch in the constructor cannot
        /// throw from here.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Chains with no container and no runtime key, so licensing falls to LicenseManager unless
        /// sbx220w.Qyy.H() returns true.
        /// </summary>
        public Passwordvault()
            : this((IContainer) null, null) {
        }

        /// <summary>
        /// Passing a non-null rtk selects the explicit-key licensing path in the full constructor.
        /// </summary>
        public Passwordvault(string rtk)
            : this((IContainer) null, rtk) {
        }

        /// <summary>
        /// Used by the designer so the component is added to, and later disposed with, the given
        /// container.
        /// </summary>
        public Passwordvault(IContainer container)
            : this(container, null) {
        }

        /// <summary>
        /// True once licensing is settled. Each public operation checks it, and while it is false
        /// calls sbx220w.f.L with rtk and then sets it, so that call runs at most once per
        /// instance. Both LicenseManager paths in the constructor leave it false.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Registers with the container, creates obj, then picks exactly one licensing path in the
        /// order shown: Qyy.H() first, then an explicit key, then a context-based check at runtime,
        /// and otherwise plain LicenseManager validation.
        /// </summary>
        public Passwordvault(IContainer container, string rtk) {

            // Adding to the container makes the container's Dispose also dispose this component.
            if (container != null) {
                container.Add(this);
            }

            sbx220w.c.L();

            // Creates obj with this component and syncObj, then pushes the defaults named by the
            // DefaultValue attributes: empty Description, EntryPassword, Password and Title, and
            // false FIPSMode and PlatformProtection, through the same obj members the setters use.
            try {
                syncObj = new object();
                obj = new sbx220w.sp(this, syncObj);
                obj.vv("");
                obj.vj("");
                obj.d(false);
                obj.vF("");
                obj.ve(false);
                obj.vG("");
            } catch (sbx220w.zi e) {
            }

            // When Qyy.H() is true, licensing is marked settled with no key and no LicenseManager
            // call.
            if (sbx220w.Qyy.H()) {
                rtk_pass = true;
            } else if (rtk != null) {
                // An explicit key is stored, passed to f.L and c.A, and marks licensing settled,
                // so later operations skip their own f.L call.
                this.rtk = rtk;
                sbx220w.f.L(411, typeof(Passwordvault), rtk);
                rtk_pass = true;
                sbx220w.c.A(rtk);
            } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
              // Locks on the LicenseManager type so that threads which also lock it cannot swap
              // the process-wide CurrentContext at the same time; lockTaken ensures the outer
              // finally exits only a lock that was acquired.
              bool lockTaken = false;
              Type lockType = null;
              try {
                System.Threading.Monitor.Enter(lockType = typeof(System.ComponentModel.LicenseManager), ref lockTaken);
                // Saves the active context so the inner finally can restore it whatever Validate
                // does.
                LicenseContext usageCtx = System.ComponentModel.LicenseManager.CurrentContext;
                try {
                  // Installs sbx220w.O as the context and locks it with licenseManagerLock for the
                  // duration of Validate. The License returned is not kept and any exception is
                  // caught, so this path sets neither lob nor rtk_pass.
                  System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
                  System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                  System.ComponentModel.LicenseManager.Validate(typeof(Passwordvault), this);
                } catch (System.Exception) {
                } finally {
                  // Unlocking has to come before the restore, because setting
                  // LicenseManager.CurrentContext while it is locked throws
                  // InvalidOperationException.
                  System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                  System.ComponentModel.LicenseManager.CurrentContext = usageCtx;
                }
              } finally {
                if (lockTaken) System.Threading.Monitor.Exit(lockType);
              }
            } else {
                // LicenseManager.Validate throws LicenseException when no license is granted, so
                // construction fails on this path; on success the License is kept for MyDispose.
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Passwordvault), this);
            }
        }

        /// <summary>
        /// Disposes lob and clears it, so a repeated call skips it; obj is disposed but the field
        /// is left set. Runs from Dispose(bool) for both values of disposing.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }

            if (obj != null)
                obj.Dispose();
        }

        /// <summary>
        /// Hidden from the property grid but serialized as content; an empty value is the default
        /// and is not written.
        /// </summary>
        [DefaultValue("")]
        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("PasswordVault")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            // Returns a non-empty cached rtk directly. Otherwise it asks f.S for a key, hands any
            // non-empty result to c.A, and returns an empty string rather than null when none is
            // found. Exceptions from f.S are caught, so the getter does not throw.
            get {
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }

                try {
                    int err = 0;
                    rtk = sbx220w.f.S(411, typeof(Passwordvault), ref err);
                } catch (System.Exception e) {
                }

                if (!String.IsNullOrEmpty(rtk)) {
                    sbx220w.c.A(rtk);
                }

                return rtk != null ? rtk : "";
            }

            // The literal "-" clears rtk and passes an empty key to c.A. Null or empty input is
            // ignored and leaves rtk unchanged; any other value replaces rtk. Setting a key here
            // does not set rtk_pass, so if licensing is still unsettled, the first operation calls
            // f.L with this key.
            set {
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
        /// The finally makes the Component base cleanup, which removes the component from its
        /// container and raises Disposed, run even if releasing lob or obj throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Returns a fixed build string for display through AboutPasswordvaultTypeEditor;
        /// assignments are discarded.
        /// </summary>
        [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
        [Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutPasswordvaultTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyName(true)]
        public string About {
            get {
                return "SecureBlackbox 2022 [Build 8874]";
            }
            set {
            }
        }

        #region Event Handling

        /// <summary>
        /// Every event below has a matching Fire method further down, and its handler receives this
        /// component as sender.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, PasswordvaultSupercoreInterceptEventArgs e);
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        public delegate void OnEntryKeyNeededHandler(object sender, PasswordvaultEntryKeyNeededEventArgs e);
        [Description("This event is fired to request an entry encryption/decryption key from the application.")]
        public event OnEntryKeyNeededHandler OnEntryKeyNeeded;

        public delegate void OnErrorHandler(object sender, PasswordvaultErrorEventArgs e);
        [Description("Informs about errors during cryptographic operations.")]
        public event OnErrorHandler OnError;

        public delegate void OnKeyNeededHandler(object sender, PasswordvaultKeyNeededEventArgs e);
        [Description("This event is fired to request a vault encryption/decryption key from the application.")]
        public event OnKeyNeededHandler OnKeyNeeded;

        public delegate void OnNotificationHandler(object sender, PasswordvaultNotificationEventArgs e);
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;


        /// <summary>
        /// Handlers are marshalled only when this is set and its InvokeRequired is true when the
        /// event fires. A control whose handle has not yet been created reports false, so its
        /// handlers run inline on the raising thread.
        /// </summary>
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
        public Control InvokeThrough {
            get {
                return invoker;
            }
            set {
                invoker = value;
            }
        }

        /// <summary>
        /// Reads and writes go through obj viewed as sbx220w.zp, not through the private syncObj
        /// field, so assigning a value here does not change the lock the Fire methods enter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get { return ((zp)obj).O(); }
            set { ((zp)obj).a(value); }
        }

        /// <summary>
        /// Raises OnSupercoreIntercept with the operation id, the identifier and the underlying
        /// object, with Charset taken from obj.IP(); it does nothing when no handler is attached.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            object lockObj = null;

            if (OnSupercoreIntercept != null) {
                PasswordvaultSupercoreInterceptEventArgs e = new PasswordvaultSupercoreInterceptEventArgs();
                e.Charset = obj.IP();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    // On the marshalled path, syncObj stays held while BeginInvoke queues the
                    // handler and the loop checks ar.IsCompleted, calling zz.H(syncObj, 10)
                    // between checks. EndInvoke then rethrows any handler exception on this
                    // thread, so the catch below handles it.
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockTaken = false;
                        try {
                            // Monitor.Enter with ref lockTaken lets the finally exit only after a
                            // successful enter, even if an exception occurs during the enter
                            // itself.
                            System.Threading.Monitor.Enter(lockObj = syncObj, ref lockTaken);
                            IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
                            while (!ar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(ar);
                        } finally {
                            if (lockTaken) System.Threading.Monitor.Exit(lockObj);
                        }
                    }
                    else {
                        OnSupercoreIntercept(this, e);
                    }
                } catch (System.Exception ex) {
                    // A handler exception is wrapped with code -1 and a message naming the event,
                    // reported to OnError by a direct call that does not go through invoker, and
                    // then passed to obj.f.
                    zi sbb_ex = new sbx220w.zi(ex, -1, 
            "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        PasswordvaultErrorEventArgs eex = new PasswordvaultErrorEventArgs();
                        // ErrorCode and Description of the OnError arguments come from the
                        // wrapper's p() and W().
                        eex._ErrorCode = sbb_ex.p();
                        eex._Description = sbb_ex.W();
                        OnError(this, eex);
                    }
                    obj.f(sbb_ex);
                }
            }
        }

        /// <summary>
        /// cancel is a one-element in/out flag. Its first element seeds e._Cancel and then receives
        /// the handler's choice, so the caller can read back whether the entry key request was
        /// cancelled. With no handler attached the array is left untouched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEntryKeyNeeded(string entryName, bool[] cancel) {
            object lockObj = null;

            if (OnEntryKeyNeeded != null) {
                PasswordvaultEntryKeyNeededEventArgs e = new PasswordvaultEntryKeyNeededEventArgs();
                e.Charset = obj.IP();
                e._EntryName = entryName;
                e._Cancel = cancel[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockTaken = false;
                        try {
                            // The local copy shadows the field, and lockObj records the object
                            // entered so the finally exits that same object.
                            object syncObj = this.syncObj; lockObj = syncObj;
                            System.Threading.Monitor.Enter(syncObj , ref lockTaken);
                            IAsyncResult ar = invoker.BeginInvoke(OnEntryKeyNeeded, new object[] { this, e });
                            while (!ar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(ar);
                        } finally {
                            if(lockTaken) {System.Threading.Monitor.Exit(lockObj);}
                        }
                    }
                    else {
                        OnEntryKeyNeeded(this, e);
                    }
                } catch (System.Exception ex) {
                    zi sbb_ex = new sbx220w.zi(ex, -1, 
            "An unhandled error occurred in the EntryKeyNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        PasswordvaultErrorEventArgs eex = new PasswordvaultErrorEventArgs();
                        eex._ErrorCode = sbb_ex.p();
                        eex._Description = sbb_ex.W();
                        OnError(this, eex);
                    }
                    obj.f(sbb_ex);
                }
                // Written back even when the handler threw, so a handler that set Cancel before
                // failing still cancels; for example, cancel[0] false, the handler sets true and
                // then throws, and the caller reads true.
                cancel[0] = e._Cancel;
            }
        }

        /// <summary>
        /// Unlike the other Fire methods, an exception thrown by an OnError handler is not reported
        /// back to OnError, which keeps a failing handler from being re-entered; it is only wrapped
        /// and passed to obj.f.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            object lockObj = null;

            if (OnError != null) {
                PasswordvaultErrorEventArgs e = new PasswordvaultErrorEventArgs();
                e.Charset = obj.IP();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockTaken = false;
                        try {
                            System.Threading.Monitor.Enter(lockObj = syncObj, ref lockTaken);
                            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
                            while (!ar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(ar);
                        } finally {
                            if (lockTaken) System.Threading.Monitor.Exit(lockObj);
                        }
                    }
                    else {
                        OnError(this, e);
                    }
                } catch (System.Exception ex) {
                    zi sbb_ex = new sbx220w.zi(ex, -1, 
            "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.f(sbb_ex);
                }
            }
        }

        /// <summary>
        /// Uses the same in/out cancel protocol as FireEntryKeyNeeded, with no entry name, for the
        /// vault-level key request.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireKeyNeeded(bool[] cancel) {
            object lockObj = null;

            if (OnKeyNeeded != null) {
                PasswordvaultKeyNeededEventArgs e = new PasswordvaultKeyNeededEventArgs();
                e.Charset = obj.IP();
                e._Cancel = cancel[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockTaken = false;
                        try {
                            object syncObj = this.syncObj; lockObj = syncObj;
                            System.Threading.Monitor.Enter(syncObj , ref lockTaken);
                            IAsyncResult ar = invoker.BeginInvoke(OnKeyNeeded, new object[] { this, e });
                            while (!ar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(ar);
                        } finally {
                            if(lockTaken) {System.Threading.Monitor.Exit(lockObj);}
                        }
                    }
                    else {
                        OnKeyNeeded(this, e);
                    }
                } catch (System.Exception ex) {
                    zi sbb_ex = new sbx220w.zi(ex, -1, 
            "An unhandled error occurred in the KeyNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        PasswordvaultErrorEventArgs eex = new PasswordvaultErrorEventArgs();
                        eex._ErrorCode = sbb_ex.p();
                        eex._Description = sbb_ex.W();
                        OnError(this, eex);
                    }
                    obj.f(sbb_ex);
                }
                // As in FireEntryKeyNeeded, the handler's Cancel value reaches the caller even
                // after the handler throws.
                cancel[0] = e._Cancel;
            }
        }

        /// <summary>
        /// Raises OnNotification, the class's default event, with eventID and eventParam, using the
        /// same marshalling and error routing as the other events.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            object lockObj = null;

            if (OnNotification != null) {
                PasswordvaultNotificationEventArgs e = new PasswordvaultNotificationEventArgs();
                e.Charset = obj.IP();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        bool lockTaken = false;
                        try {
                            System.Threading.Monitor.Enter(lockObj = syncObj, ref lockTaken);
                            IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
                            while (!ar.IsCompleted) zz.H(syncObj, 10);
                            invoker.EndInvoke(ar);
                        } finally {
                            if (lockTaken) System.Threading.Monitor.Exit(lockObj);
                        }
                    }
                    else {
                        OnNotification(this, e);
                    }
                } catch (System.Exception ex) {
                    zi sbb_ex = new sbx220w.zi(ex, -1, 
            "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        PasswordvaultErrorEventArgs eex = new PasswordvaultErrorEventArgs();
                        eex._ErrorCode = sbb_ex.p();
                        eex._Description = sbb_ex.W();
                        OnError(this, eex);
                    }
                    obj.f(sbb_ex);
                }
            }
        }
        #endregion
        /// <summary>
        /// Getter and setter forward to obj and convert sbx220w.zi into
        /// SecureBlackboxPasswordvaultException; every vault property below follows this same
        /// wrapper pattern.
        /// </summary>
        [Description("The description of the vault.")]
        [Category("PasswordVault")]
        [Browsable(true)]
        [DefaultValue("")]
        public string Description {
            get {
                try {
                    return obj.J();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.vv(value);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid and never serialized, so key bytes stay out of
        /// designer-generated code. The setter hands obj a clone, so later changes to the caller's
        /// array do not reach obj; null is passed through as null.
        /// </summary>
        [Browsable(false)]
        [Category("PasswordVault")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Provides an encryption key for the current entry.")]
        public byte[] EntryKey {
            get {
                try {
                    return obj.E();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.vN(value != null ? (byte[])value.Clone() : null);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// Unlike EntryKey, this is browsable and serialized by the designer whenever it differs
        /// from empty.
        /// </summary>
        [Description("Provides an encryption password for the current entry.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("PasswordVault")]
        public string EntryPassword {
            get {
                try {
                    return obj.b();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.vj(value);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// The getter and setter use the two overloads obj.d() and obj.d(bool); the constructor has
        /// already seeded false through obj.d(false).
        /// </summary>
        [Browsable(true)]
        [Description("Reserved.")]
        [Category("PasswordVault")]
        [DefaultValue(false)]
        public bool FIPSMode {
            get {
                try {
                    return obj.d();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.d(value);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// Follows the same clone-on-set and hidden serialization rules as EntryKey, but for the
        /// key of the vault as a whole.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Category("PasswordVault")]
        [Description("Provides an encryption key for the vault.")]
        public byte[] Key {
            get {
                try {
                    return obj.a();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.vy(value != null ? (byte[])value.Clone() : null);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// The constructor seeds this with an empty value through obj.vF, the same member the
        /// setter calls.
        /// </summary>
        [DefaultValue("")]
        [Category("PasswordVault")]
        [Description("Provides an encryption password for the vault file.")]
        [Browsable(true)]
        public string Password {
            get {
                try {
                    return obj.H();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.vF(value);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// The getter reads obj.p() while the setter writes obj.ve; the constructor's obj.ve(false)
        /// gives the false default.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        [Category("PasswordVault")]
        [Description("Enables platform-based protection of the master key.")]
        public bool PlatformProtection {
            get {
                try {
                    return obj.p();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.ve(value);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// Seeded empty by the constructor through obj.vG, the member the setter uses.
        /// </summary>
        [Category("PasswordVault")]
        [Description("The title of the vault.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string Title {
            get {
                try {
                    return obj.K();
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
            set {
                try {
                obj.vG(value);
                }
                catch(sbx220w.zi e) {
                    throw new SecureBlackboxPasswordvaultException(e);
                }
            }
        }

        /// <summary>
        /// Every public operation from here on begins with the same one-time licensing step,
        /// calling f.L with rtk, which may be null, and then forwards to obj, converting sbx220w.zi
        /// into SecureBlackboxPasswordvaultException.
        /// </summary>
        public void AddEntry(string entryName) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.vM(entryName);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// newKey is passed to obj as given, without the clone the Key and EntryKey setters make.
        /// </summary>
        public void ChangeEntryKey(string entryName, byte[] newKey) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.l(entryName, newKey);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// The new password is forwarded through obj.p(string, string), a different overload from
        /// the PlatformProtection getter.
        /// </summary>
        public void ChangeEntryPassword(string entryName, string newPassword) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.p(entryName, newPassword);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Goes through the licensing step like the other operations before obj.x() runs.
        /// </summary>
        public void Close() {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.x();
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }
        /// <summary>
        /// The licensing step runs first. The exact, case-sensitive key "NodeID" is then answered
        /// by sbx220w.r.A() without touching obj, so "nodeid" or any other string goes to obj
        /// through its zp view.
        /// </summary>
        public string Config(string configurationString) {
          if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
          if (configurationString == "NodeID")
            return sbx220w.r.A();

            try {
              return ((sbx220w.zp)obj).S(configurationString);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Passes actionID and actionParams straight to obj.kA and returns its string result.
        /// </summary>
        public string DoAction(string actionID, string actionParams) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              return obj.kA(actionID, actionParams);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// The byte and string variants reach different obj members, b here and U in
        /// GetEntryValueStr, for the same entryName and fieldName pair.
        /// </summary>
        public byte[] GetEntryValue(string entryName, string fieldName) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              return obj.b(entryName, fieldName);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        public string GetEntryValueStr(string entryName, string fieldName) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              return obj.U(entryName, fieldName);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Returns obj.Qy() as a single string.
        /// </summary>
        public string ListEntries() {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              return obj.Qy();
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// includeEncrypted is forwarded unchanged to obj.C together with the entry name.
        /// </summary>
        public string ListFields(string entryName, bool includeEncrypted) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              return obj.C(entryName, includeEncrypted);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// The three load variants go to separate obj members: vC for bytes, vS for a path and va
        /// for a stream, each after the licensing step.
        /// </summary>
        public void OpenBytes(byte[] vaultBytes) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.vC(vaultBytes);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        public void OpenFile(string fileName) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.vS(fileName);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// The stream is handed to obj.va as given.
        /// </summary>
        public void OpenStream(System.IO.Stream vaultStream) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.va(vaultStream);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Forwards to obj.QQ() with no arguments after the licensing step.
        /// </summary>
        public void RemoveAllEntries() {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.QQ();
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Removes by name through obj.vo; RemoveField narrows this to one field.
        /// </summary>
        public void RemoveEntry(string entryName) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.vo(entryName);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Forwards the pair to obj.J(string, string), an overload distinct from the Description
        /// getter's obj.J().
        /// </summary>
        public void RemoveField(string entryName, string fieldName) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.J(entryName, fieldName);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Counterpart to OpenBytes, returning the array produced by obj.i().
        /// </summary>
        public byte[] SaveBytes() {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              return obj.i();
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Counterpart to OpenFile, forwarding the path to obj.vi.
        /// </summary>
        public void SaveFile(string filename) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.vi(filename);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Counterpart to OpenStream, passing the stream to obj.vX.
        /// </summary>
        public void SaveStream(System.IO.Stream vaultStream) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.vX(vaultStream);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// Uses the four-argument obj.l, distinct from the two-argument overload behind
        /// ChangeEntryKey; fieldValue is passed without copying and encrypted is forwarded
        /// unchanged.
        /// </summary>
        public void SetEntryValue(string entryName, string fieldName, byte[] fieldValue, bool encrypted) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.l(entryName, fieldName, fieldValue, encrypted);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

        /// <summary>
        /// String counterpart of SetEntryValue, forwarding to obj.o with the same encrypted flag.
        /// </summary>
        public void SetEntryValueStr(string entryName, string fieldName, string fieldValueStr, bool encrypted) {
        if (!rtk_pass) {
              sbx220w.f.L(411, typeof(Passwordvault), rtk);
              rtk_pass = true;
            }
            try {
              obj.o(entryName, fieldName, fieldValueStr, encrypted);
            }
            catch(sbx220w.zi e) {
              throw new SecureBlackboxPasswordvaultException(e);
            }
        }

    }
}
