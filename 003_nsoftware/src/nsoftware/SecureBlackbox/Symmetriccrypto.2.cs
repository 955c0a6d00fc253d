/*
 * Exposes symmetric encryption and decryption as a designer-friendly Component that forwards every
 * property and operation to one inner object created in the constructor. Each forwarding member
 * catches the inner library's exception type and rethrows it as the public
 * SecureBlackboxSymmetriccryptoException; other exceptions pass through unchanged. The constructor
 * loads default settings and runs one of several license paths. Public methods repeat a license
 * step once if no path has set rtk_pass. The Fire methods are public but hidden from editors; they
 * build event args, optionally marshal the handler onto a UI control's thread, and send handler
 * failures to the Error event and to the inner object.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.IO;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Windows.Forms;
  using System.Drawing.Design;

  /// <summary>
  /// The LicenseProvider attribute names the provider that LicenseManager.Validate consults in the
  /// constructor's license branches.
  /// </summary>
  [DefaultEvent("OnProgress")]
  [LicenseProvider(typeof(SymmetriccryptoExtraValues))]
  public class Symmetriccrypto : System.ComponentModel.Component, IDisposable, sbx220w.mr, sbx220w.za {
    #region Event Handler Delegates
    /// <summary>
    /// Each handler receives this component as sender and a fresh args object built by the matching
    /// Fire method.
    /// </summary>
    public delegate void OnErrorHandler(object sender, SymmetriccryptoErrorEventArgs e);
    public delegate void OnNotificationHandler(object sender, SymmetriccryptoNotificationEventArgs e);
    public delegate void OnProgressHandler(object sender, SymmetriccryptoProgressEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, SymmetriccryptoSupercoreInterceptEventArgs e);
    #endregion

    #region Constructors

    /// <summary>
    /// The three shorter constructors all chain to the two-argument one, so defaults and license
    /// handling live in one place.
    /// </summary>
    public Symmetriccrypto() : this(null, null) {
    }

    public Symmetriccrypto(String rtk) : this(null, rtk) {
    }

    public Symmetriccrypto(IContainer container) : this(container, null) {
    }

    /// <summary>
    /// While false, every public method (Config, DoAction and the encrypt/decrypt calls) first
    /// calls f.L with the current rtk and then sets this flag, so later calls skip that step.
    /// </summary>
    bool rtk_pass = false;
    public Symmetriccrypto(IContainer container, String rtk) {
      // Adding to the container means disposing the container also disposes this component through
      // the standard Component path.
      if (container != null) {
        container.Add(this);
      }

      sbx220w.c.L();
      try {
        // syncObj must exist before the inner object because it is handed to it; the Fire methods
        // also lock and wait on it.
        syncObj = new object();
        obj = new sbx220w.mf(this, syncObj);
      // These defaults go through the same setters the properties use: EncryptionAlgorithm,
      // FIPSMode, HashAlgorithm, InputEncoding, MACAlgorithm, Mode, OutputEncoding, Padding,
      // PayloadSize and TagSize, in that order, matching the DefaultValue attributes below.
      obj.U("AES256");
      obj.d(false);
      obj.M("SHA256");
      obj.H(0);
      obj.W("");
      obj.Y(0);
      obj.S(0);
      obj.V(1);
      obj.Z(0);
      obj.Q(16);
      }
      catch (sbx220w.zi e) {}
      // Exactly one branch runs: the Qyy.H check, then an explicit runtime key, then the
      // hosted-runtime path, and otherwise a standard LicenseManager.Validate whose result is kept
      // in lob.
      if (sbx220w.Qyy.H()) {
        rtk_pass = true;
      } else if (rtk != null) {
        // Storing the key lets the RuntimeLicense getter return it directly without another
        // lookup.
        this.rtk = rtk;
        sbx220w.f.L(404, typeof(Symmetriccrypto), (String) rtk);
        rtk_pass = true;
        sbx220w.c.A(rtk);
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this temporary swap of the process-wide
        // CurrentContext between instances built at the same time.
        lock(typeof(LicenseManager)) {
          LicenseContext currentContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new sbx220w.O();
            LicenseManager.LockContext(licenseManagerLock);
            // Any exception from Validate in this branch is discarded and lob stays null.
            LicenseManager.Validate(typeof(Symmetriccrypto), this);
          }
          catch (Exception ex) { }
          finally {
            // Unlocking must come before restoring: LicenseManager rejects a change to
            // CurrentContext while the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currentContext;
          }
        }
      } else {
        // Validate throws a LicenseException when no valid license is found, which escapes the
        // constructor; the returned License is disposed later in MyDispose.
        lob = LicenseManager.Validate(typeof(Symmetriccrypto), this);
      }
    }

    #endregion

    #region RuntimeLicense

    /// <summary>
    /// Shared by all instances because LockContext and UnlockContext must receive the same object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    private static object httpCtx = null;

    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set, otherwise GetHttpContextBase's result; any exception yields
    /// null, which sends the constructor to its final branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        // no initializer -> no access to System.Web by default
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Getter: a non-empty cached key is returned as is; otherwise f.S(404, ...) is asked for one,
    /// exceptions are ignored, a non-empty result is passed to c.A, and null becomes "". Setter:
    /// "-" clears the key and passes "" to c.A, null or "" changes nothing, and any other value is
    /// stored and passed on. For example, after setting "-", the next get performs the lookup
    /// again.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SymmetricCrypto")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    public String RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;
        try {
          int rc = 0;
          rtk = sbx220w.f.S(404, typeof(Symmetriccrypto), ref rc);
        }
        catch (Exception ex) { }
        if (!String.IsNullOrEmpty(rtk)) {
          sbx220w.c.A(rtk);
        }
        return (rtk == null) ? "" : rtk;
      }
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

    #endregion

    #region Dispose

    /// <summary>
    /// MyDispose sits in try so base.Dispose still runs if inner cleanup throws; it runs whatever
    /// the disposing flag is.
    /// </summary>
    protected override void Dispose(Boolean disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    private void MyDispose() {
      // Clearing lob after disposing it keeps a repeated Dispose from disposing the license again.
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    #endregion

    #region Properties

    /// <summary>
    /// The getter returns a fixed build string and the setter discards any value, so a
    /// designer-serialized assignment has no effect.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutSymmetriccryptoTypeEditor), typeof(UITypeEditor))]
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.example")]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        return "SecureBlackbox 2022 [Build 8874]";
      }
      set { }
    }
    #endregion

    #region Event Handler Registrations

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept {
      // Lock-free add: combine with the last-read delegate and publish it with CompareExchange; if
      // another thread changed the field in between, the returned value differs from comparand and
      // the loop retries with it. For example, if A reads null and B then stores h1, A's exchange
      // returns h1, so A retries and stores h1 combined with its own handler.
      add { OnSupercoreInterceptHandler handler = this.supercoreInterceptHandler; OnSupercoreInterceptHandler comparand; do { comparand = handler; OnSupercoreInterceptHandler newHandler = (OnSupercoreInterceptHandler) System.Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.supercoreInterceptHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
      remove { OnSupercoreInterceptHandler handler = this.supercoreInterceptHandler; OnSupercoreInterceptHandler comparand; do { comparand = handler; OnSupercoreInterceptHandler newHandler = (OnSupercoreInterceptHandler) System.Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.supercoreInterceptHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
    }

    /// <summary>
    /// Handlers here also receive failures thrown by the other three events' handlers, which their
    /// Fire methods convert to error args; a failure inside an Error handler is not re-raised to
    /// it.
    /// </summary>
    [Description("Reports errors during encryption or decryption.")]
    public event OnErrorHandler OnError {
      add { OnErrorHandler handler = this.errorHandler; OnErrorHandler comparand; do { comparand = handler; OnErrorHandler newHandler = (OnErrorHandler) System.Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.errorHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
      remove { OnErrorHandler handler = this.errorHandler; OnErrorHandler comparand; do { comparand = handler; OnErrorHandler newHandler = (OnErrorHandler) System.Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.errorHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
    }

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification {
      add { OnNotificationHandler handler = this.notificationHandler; OnNotificationHandler comparand; do { comparand = handler; OnNotificationHandler newHandler = (OnNotificationHandler) System.Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.notificationHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
      remove { OnNotificationHandler handler = this.notificationHandler; OnNotificationHandler comparand; do { comparand = handler; OnNotificationHandler newHandler = (OnNotificationHandler) System.Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.notificationHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
    }

    [Description("Reports the data encryption/decryption progress.")]
    public event OnProgressHandler OnProgress {
      add { OnProgressHandler handler = this.progressHandler; OnProgressHandler comparand; do { comparand = handler; OnProgressHandler newHandler = (OnProgressHandler) System.Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.progressHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
      remove { OnProgressHandler handler = this.progressHandler; OnProgressHandler comparand; do { comparand = handler; OnProgressHandler newHandler = (OnProgressHandler) System.Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange(ref this.progressHandler, newHandler, comparand); } while ((object) handler != (object) comparand); }
    }

    #endregion

    /// <summary>
    /// When set and InvokeRequired is true, every Fire method runs the handler on this control's
    /// thread and blocks until it finishes; when null, handlers run on the firing thread.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public Control InvokeThrough {
      get {
        return this.invoker;
      }
      set {
        this.invoker = value;
      }
    }

    [Browsable(false)]
    //IMB-3102:hide this property from .net designer
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
        // Both accessors go straight to the inner object; the private syncObj used by the Fire
        // methods is a separate field that this setter does not replace.
        get {
            return obj.O();
        }
        set {
            obj.a(value);
        }
    }

    #region Event Firing Methods

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int  opId, string  id, object  sbbObj) {
      if (supercoreInterceptHandler != null) {
        SymmetriccryptoSupercoreInterceptEventArgs e = new SymmetriccryptoSupercoreInterceptEventArgs();
        e.Charset = obj.IP();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          // Marshalled path: BeginInvoke runs inside lock(syncObj), then zz.H is called with
          // syncObj and 10 until IsCompleted; EndInvoke rethrows any handler exception on this
          // thread so the catch below sees it.
          if (invoker != null && invoker.InvokeRequired) {
            lock (this.syncObj) {
              IAsyncResult result = this.invoker.BeginInvoke((Delegate) this.supercoreInterceptHandler, new object[] {this, e});
              while (!result.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(result);
            }
          } else {
            this.supercoreInterceptHandler(this, e);
          }
        }
        catch (Exception ex) {
          // The wrapped failure uses code -1; Error handlers are called directly rather than
          // through FireError, so that call is not marshalled through InvokeThrough.
          sbx220w.zi fe = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (errorHandler != null) {
            SymmetriccryptoErrorEventArgs e2 = new SymmetriccryptoErrorEventArgs();
            e2._ErrorCode = fe.p();
            e2._Description = fe.W();
            errorHandler(this, e2);
          }
          // After any Error handlers, the wrapped failure is handed to the inner object through f.
          obj.f(fe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int  errorCode, string  description) {
      if (errorHandler != null) {
        SymmetriccryptoErrorEventArgs e = new SymmetriccryptoErrorEventArgs();
        e.Charset = obj.IP();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (this.syncObj) {
              IAsyncResult result = this.invoker.BeginInvoke((Delegate) this.errorHandler, new object[] {this, e});
              while (!result.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(result);
            }
          } else {
            this.errorHandler(this, e);
          }
        }
        catch (Exception ex) {
          sbx220w.zi fe = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.f(fe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string  eventID, string  eventParam) {
      if (notificationHandler != null) {
        SymmetriccryptoNotificationEventArgs e = new SymmetriccryptoNotificationEventArgs();
        e.Charset = obj.IP();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (this.syncObj) {
              IAsyncResult result = this.invoker.BeginInvoke((Delegate) this.notificationHandler, new object[] {this, e});
              while (!result.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(result);
            }
          } else {
            this.notificationHandler(this, e);
          }
        }
        catch (Exception ex) {
          sbx220w.zi fe = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (errorHandler != null) {
            SymmetriccryptoErrorEventArgs e2 = new SymmetriccryptoErrorEventArgs();
            e2._ErrorCode = fe.p();
            e2._Description = fe.W();
            errorHandler(this, e2);
          }
          obj.f(fe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long  total, long  current, bool[] cancel) {
      if (progressHandler != null) {
        SymmetriccryptoProgressEventArgs e = new SymmetriccryptoProgressEventArgs();
        e.Charset = obj.IP();
        e._Total = total;
        e._Current = current;
        e._Cancel = cancel[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (this.syncObj) {
              IAsyncResult result = this.invoker.BeginInvoke((Delegate) this.progressHandler, new object[] {this, e});
              while (!result.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(result);
            }
          } else {
            this.progressHandler(this, e);
          }
        }
        catch (Exception ex) {
          sbx220w.zi fe = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
          if (errorHandler != null) {
            SymmetriccryptoErrorEventArgs e2 = new SymmetriccryptoErrorEventArgs();
            e2._ErrorCode = fe.p();
            e2._Description = fe.W();
            errorHandler(this, e2);
          }
          obj.f(fe);
        }
        cancel[0] = e._Cancel;
      }
    }

    #endregion


    #region Symmetriccrypto Properties

    // Property Key
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SymmetricCrypto")]
    [Description("The key to use for the cryptographic operation.")]
    public CryptoKey Key {
      // Each read wraps the inner key in a new CryptoKey, so two reads give distinct wrapper
      // objects; a null inner key reads as null.
      get {
      try {
        sbx220w.sD r = this.obj.CC();
        return r != null ? new CryptoKey(r) : null;
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        // The wrapper is unwrapped before storing, and null is passed through to clear the key.
        this.obj.NO(value != null ? value.Unwrap() : null);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeKey() {
      return Key != null;
    }

    // Property AssociatedData
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SymmetricCrypto")]
    [Description("Provides Associated Data for AEAD algorithms.")]
    public Byte[]  AssociatedData {
      get {
      try {
        return this.obj.S();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        // The array is cloned before it is handed over, so later changes to the caller's array do
        // not alter the stored associated data.
        this.obj.x((byte[])((value != null) ? value.Clone() : null));
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property BlockSize
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SymmetricCrypto")]
    [Description("The block size of the chosen symmetric cipher.")]
    [DefaultValue(0)]
    [ReadOnly(true)]
    public int BlockSize {
      get {
      try {
        // Read-only; the value comes from the inner object for the currently selected algorithm.
        return this.obj.t();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property EncryptionAlgorithm
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [Description("The encryption algorithm to use for encrypting the data.")]
    [DefaultValue("AES256")]
    public string  EncryptionAlgorithm {
      get {
      try {
        return this.obj.b();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.U(value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property FIPSMode
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [DefaultValue(false)]
    [Description("Reserved.")]
    public bool  FIPSMode {
      get {
      try {
        return this.obj.d();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.d(value);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property HashAlgorithm
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [Description("The hash algorithm to use during encryption.")]
    [DefaultValue("SHA256")]
    public string  HashAlgorithm {
      get {
      try {
        return this.obj.E();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.M(value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property InputEncoding
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [Description("The encoding to apply to the input data.")]
    [DefaultValue(SymmetriccryptoInputEncodings.cetDefault)]
    public SymmetriccryptoInputEncodings  InputEncoding {
      get {
      try {
        // The enum and int casts here have no range check, so any int is passed to the setter or
        // read back from the getter as an enum value.
        return (SymmetriccryptoInputEncodings) this.obj.U();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.H((int) value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property KeySize
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SymmetricCrypto")]
    [Description("Returns the cryptographic key size in bytes.")]
    [DefaultValue(0)]
    [ReadOnly(true)]
    public int KeySize {
      get {
      try {
        // Read-only, reported in bytes by the inner object.
        return this.obj.Z();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property MACAlgorithm
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [Description("The (H)MAC algorithm to use during encryption.")]
    [DefaultValue("")]
    public string  MACAlgorithm {
      get {
      try {
        return this.obj.n();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.W(value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property Mode
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [Description("Specifies the symmetric cipher mode of operation.")]
    [DefaultValue(SymmetriccryptoModes.scmDefault)]
    public SymmetriccryptoModes  Mode {
      get {
      try {
        // Mode is passed as its integer value; the constructor starts it at 0.
        return (SymmetriccryptoModes) this.obj.R();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.Y((int) value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property Nonce
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SymmetricCrypto")]
    [Description("Specifies the Nonce value to employ.")]
    public Byte[]  Nonce {
      get {
      try {
        return this.obj.V();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        // Cloned on set, like AssociatedData, so the caller can reuse its buffer afterwards.
        this.obj.l((byte[])((value != null) ? value.Clone() : null));
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property OutputEncoding
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [Description("The encoding to apply to the output data.")]
    [DefaultValue(SymmetriccryptoOutputEncodings.cetDefault)]
    public SymmetriccryptoOutputEncodings  OutputEncoding {
      get {
      try {
        return (SymmetriccryptoOutputEncodings) this.obj.K();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.S((int) value);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property Padding
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [Description("The padding type to apply to the encrypted data.")]
    [DefaultValue(SymmetriccryptoPaddings.scpPKCS5)]
    public SymmetriccryptoPaddings  Padding {
      get {
      try {
        // The constructor sets this to 1 through the same V setter.
        return (SymmetriccryptoPaddings) this.obj.p();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        this.obj.V((int) value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property PayloadSize
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [DefaultValue(0)]
    [Description("Specifies the payload size, in bytes.")]
    public int PayloadSize {
      get {
      try {
        return this.obj.g();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        // The constructor starts this at 0.
        this.obj.Z(value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property StreamCipher
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SymmetricCrypto")]
    [DefaultValue(false)]
    [ReadOnly(true)]
    [Description("Returns true if the selected algorithms works as a stream cipher.")]
    public bool  StreamCipher {
      get {
      try {
        // Read-only flag taken from the inner object for the selected algorithm.
        return this.obj.CH();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    // Property TagSize
    [Browsable(true)]
    [Category("SymmetricCrypto")]
    [DefaultValue(16)]
    [Description("Specifies the AEAD tag size, in bytes.")]
    public int TagSize {
      get {
      try {
        return this.obj.J();
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
      set {
      try {
        // The constructor sets 16, matching the DefaultValue attribute.
        this.obj.Q(value);
      } catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
      }
    }

    #endregion

    #region Symmetriccrypto Methods

    public string Config(string  configurationString) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      // The exact, case-sensitive key "NodeID" is answered by r.A() without reaching the inner
      // object; every other string goes to the inner object through its zp view.
      if (configurationString == "NodeID") {
        return sbx220w.r.A();
      }
      try { return ((sbx220w.zp)this.obj).S(configurationString);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method Decrypt
    public Byte[] Decrypt(Byte[] buffer) {
      // Every method below repeats this pattern: the one-time license step, then a single
      // forwarding call, with only the inner exception type converted to the public one.
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.NS(buffer);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method DecryptFile
    public void DecryptFile(string  sourceFile, string  destFile) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        // Paths are passed as given; any checking of them is left to the inner object.
        this.obj.U(sourceFile, destFile);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method DecryptFinal
    public Byte[] DecryptFinal() {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        // This layer keeps no state between the Init, Update and Final calls; each forwards on its
        // own, so call order is governed only by the inner object.
        return this.obj.CL();
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method DecryptInit
    public void DecryptInit() {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.CU();
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method DecryptStream
    public void DecryptStream(Stream sourceStream, Stream destStream) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        // Streams are handed over as is; this method neither opens, seeks nor closes them.
        this.obj.J(sourceStream, destStream);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method DecryptUpdate
    public Byte[] DecryptUpdate(Byte[] buffer) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.NU(buffer);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method DoAction
    public string  DoAction(string  actionID, string  actionParams) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        // A generic entry point; the action id and parameters are passed through unchanged and the
        // inner object's string reply is returned.
        return this.obj.kA(actionID, actionParams);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method Encrypt
    public Byte[] Encrypt(Byte[] buffer) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.NI(buffer);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method EncryptFile
    public void EncryptFile(string  sourceFile, string  destFile) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        // Mirrors DecryptFile, forwarding to the inner object's l overload that takes two paths.
        this.obj.l(sourceFile, destFile);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method EncryptFinal
    public Byte[] EncryptFinal() {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.CQ();
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method EncryptInit
    public void EncryptInit() {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        // Like DecryptInit, this only forwards; later EncryptUpdate and EncryptFinal calls also go
        // to the same inner object.
        this.obj.CF();
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method EncryptStream
    public void EncryptStream(Stream sourceStream, Stream destStream) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        // Mirrors DecryptStream; both streams stay owned by the caller.
        this.obj.i(sourceStream, destStream);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    // Method EncryptUpdate
    public Byte[] EncryptUpdate(Byte[] buffer) {
      if (!rtk_pass) {
        sbx220w.f.L(404, typeof(Symmetriccrypto), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.NH(buffer);
      }
      catch (sbx220w.zi ex) { throw new SecureBlackboxSymmetriccryptoException(ex); }
    }

    #endregion    
    /// <summary>
    /// Created in the constructor and used by nearly every member; disposed in MyDispose.
    /// </summary>
    private sbx220w.mf obj;
    private object syncObj;
    /// <summary>
    /// Runtime key from the constructor or the RuntimeLicense property; null when none is set.
    /// </summary>
    private String rtk;
    /// <summary>
    /// License returned by the standard validation branch; only that branch sets it.
    /// </summary>
    private System.ComponentModel.License lob;
    private OnSupercoreInterceptHandler supercoreInterceptHandler;
    private OnErrorHandler errorHandler;
    private OnNotificationHandler notificationHandler;
    private OnProgressHandler progressHandler;
    /// <summary>
    /// Control used by the Fire methods to marshal handler calls; see InvokeThrough.
    /// </summary>
    private Control invoker;
  }
}
