/*
 * Exposes a mail-message reader as a designer-usable component that forwards each setting, query
 * and load call to one wrapped engine object, `obj`, and turns that object's `zi` exceptions into
 * public exception types. The constructor creates `syncObj` and `obj`, sets the starting property
 * values and then runs a license decision that sets `rtk`, `lob` or `rtk_pass`. The public methods
 * make a one-time `f.L` call while `rtk_pass` is false, then delegate to `obj`. The engine calls
 * back into the `Fire*` methods, which fill event-argument objects. They may marshal the handler
 * onto the `InvokeThrough` control's thread, and they send handler failures to `OnError` and then
 * to `obj.f`. Property getters wrap each non-null underlying object in a fresh wrapper, and
 * setters pass the unwrapped object (or null) back.
 */
using System;
using System.ComponentModel;
using System.IO;
using sbx220w;
using System.Security.Permissions;
using System.Windows.Forms;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// `LicenseProvider` names `MailreaderExtraValues` as the provider that `LicenseManager.Validate`
  /// consults for this type. `DefaultEvent` makes `OnSignatureValidated` the event a designer
  /// selects first.
  /// </summary>
  [LicenseProvider(typeof(MailreaderExtraValues))]
  [DefaultEventAttribute("OnSignatureValidated")]
  public class Mailreader : Component, IDisposable, sbx220w.Qrr, sbx220w.za {
    /// <summary>
    /// Wrapped engine instance, built in the constructor from this component and `syncObj`. Every
    /// property, load method and event `Charset` value reads or writes through it, so a zi thrown
    /// during its construction leaves it null and later member calls fail with
    /// `NullReferenceException`.
    /// </summary>
    Qrf obj;
    /// <summary>
    /// Per-instance lock object, created before `obj` and handed to it. The `Fire*` methods hold it
    /// for the whole duration of a call marshalled through `InvokeThrough`.
    /// </summary>
    private object syncObj;

    /// <summary>
    /// Returns null unconditionally, so `GetHttpContext` yields null unless `httpCtx` has been set.
    /// </summary>
    static object GetHttpContextBase(){
      return null;
    }

    /// <summary>
    /// Prefers the static `httpCtx`, falling back to `GetHttpContextBase`. Any exception is turned
    /// into null, so the constructor only has to test the result against null.
    /// </summary>
    static object GetHttpContext(){
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      }catch{
        return null;
      }
    }

    /// <summary>
    /// Key passed to both `LicenseManager.LockContext` and `UnlockContext`. Unlocking requires the
    /// same object that locked, so it is static and readonly and is shared by all instances.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Static and shared by every instance, it is read only through `GetHttpContext`.
    /// </summary>
    static Object httpCtx = null;

    /// <summary>
    /// Runtime license string. It comes from the constructor's key argument or the `RuntimeLicense`
    /// setter, or is fetched lazily and cached by the `RuntimeLicense` getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License object returned by `LicenseManager.Validate` on the plain validation path. It stays
    /// null on the other paths and is disposed by `MyDispose`.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// All four constructors funnel into the two-argument one. A null container skips container
    /// registration, and a null key sends construction to the context-based license checks.
    /// </summary>
    public Mailreader() : this(null, null) {
    }
    public Mailreader(String rtk) : this(null, rtk) {
    }
    public Mailreader(IContainer container) : this(container, null)
    {
    }
    /// <summary>
    /// Once true, `Config`, `DoAction`, `FindAttachment` and the three Load methods skip their
    /// `f.L(301, ...)` call. The constructor sets it on the `Qyy.H()` and explicit-key paths;
    /// otherwise it is set by the first of those methods to run.
    /// </summary>
    bool rtk_pass = false;
    public Mailreader(IContainer container, String rtk)
    {
      // Registering with the container means disposing the container also disposes this component
      // through `Dispose(bool)`.
      if (container != null)
        container.Add(this);
      sbx220w.c.L();
      try {
        // `syncObj` must exist before `Qrf` is constructed, because the same instance is passed
        // into it and later locked by the event invokers.
        syncObj = new object();
        obj = new Qrf(this, syncObj);
        // `Pe`, `Pl`, `PX`, `Pi` and `Py` are the members called by the
        // `IgnoreChainValidationErrors`, `OfflineMode`, `Profile`, `RevocationCheck` and
        // `ValidationMoment` setters. These lines therefore give those properties their starting
        // values: false, false, empty, `(MailreaderRevocationChecks)1` and empty. A zi from any of
        // them is caught below, and the license step still runs.
        obj.d(false);
        obj.Pe(false);
        obj.Pl(false);
        obj.PX("");
        obj.Pi((int)1);
        obj.Py("");
      }
      catch(zi) {
      }
      // License decision, first match wins: (1) `Qyy.H()` true marks `rtk_pass` with no other
      // work. (2) A non-null key is stored, passed to `f.L` and `c.A`, and marks `rtk_pass`. (3) A
      // non-null context in runtime mode validates under a swapped `LicenseContext` and ignores
      // the outcome. (4) Otherwise `LicenseManager.Validate` runs normally and its License is kept
      // in `lob`.
      if (sbx220w.Qyy.H()) {
        rtk_pass = true;
      } else {
        // For example, `new Mailreader("KEY")` stores `"KEY"` in `rtk`, so the `RuntimeLicense`
        // getter later returns it directly without calling `f.S`.
        if(rtk != null) {
          this.rtk = rtk;
          sbx220w.f.L(301, typeof(Mailreader), rtk);
          rtk_pass = true;
          sbx220w.c.A(rtk);
        }
        else {
          // Only taken when `GetHttpContext` returns something and the current license context
          // reports `Runtime` usage. Design-time usage, or a null context, falls through to the
          // plain `Validate` call below.
          if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
            // `LicenseManager.CurrentContext` is process-wide static state. Locking on the
            // `LicenseManager` type keeps two constructors from interleaving their
            // swap-and-restore of it.
            lock(typeof(System.ComponentModel.LicenseManager)) {
              System.ComponentModel.LicenseContext oldCtx = System.ComponentModel.LicenseManager.CurrentContext;
              try {
                // Makes `Validate` run under a new `sbx220w.O` context instead of whatever context
                // the caller had installed.
                System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
                // Blocks other code from replacing `CurrentContext` until `UnlockContext` is
                // called with the same `licenseManagerLock` object.
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                // The returned License is not kept and any exception is discarded, so on this path
                // `lob` stays null and construction completes whether or not validation succeeds.
                System.ComponentModel.LicenseManager.Validate(typeof(Mailreader), this);
              } catch(System.Exception){
              } finally {
                // `UnlockContext` must run before `CurrentContext` is reassigned, because the
                // framework refuses to change a locked context. Doing both in `finally` restores
                // the caller's context even after a failed `Validate`.
                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.CurrentContext = oldCtx;
              }
            }
          } else {
              // Here a validation failure surfaces as the framework's `LicenseException` out of
              // the constructor. On success the License is held in `lob` until disposal.
              lob = System.ComponentModel.LicenseManager.Validate(typeof(Mailreader), this);
          }
        }
      }
    }

/// <summary>
/// Nulls `lob` after disposing it so a second dispose call does not dispose the License again.
/// `obj` is disposed but left assigned.
/// </summary>
void MyDispose() {
      if (lob != null)
      {
          lob.Dispose();
          lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }

    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("MailReader")]
    public string RuntimeLicense {
      // A non-empty cached `rtk` is returned as is. Otherwise the key is fetched through `f.S`,
      // cached in `rtk`, handed to `c.A` when non-empty, and a null result is reported as the
      // empty string.
      get{
        if((rtk != null) && (rtk.Length > 0)) return rtk; else {
          try {
            int resCount = 0;
            // Any exception from the lookup is swallowed, so `rtk` keeps its previous value (null
            // or empty) and the getter still returns normally.
            rtk = sbx220w.f.S(301, typeof(Mailreader), ref resCount);
          } catch (Exception) { /* squash */ }
          if(!String.IsNullOrEmpty(rtk)) {
            sbx220w.c.A(rtk);
          }
          // For example, if `rtk` is null and `f.S` throws, this returns `""` and `c.A` is not
          // called.
          return rtk != null ? rtk : "";
        }
      }
      set{
        // `"-"` is the only value that clears the stored key; it also sends an empty string to
        // `c.A`. Null or empty values are ignored and leave the current key unchanged.
        if(value == "-") {
          rtk = null;
          sbx220w.c.A("");
        } else {
          if((value != null) && (value.Length > 0)) {
            rtk = value;
            sbx220w.c.A(rtk);
          }
        }
      }
    }
    /// <summary>
    /// `MyDispose` runs inside `try` so that `base.Dispose` (which handles container removal and
    /// the `Disposed` event) still runs if releasing `lob` or `obj` throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try{
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>This method is intended for internal use and can be ignored.</summary>
    [ParenthesizePropertyName(true)][Description("Information about the component. Click to visit the product web page.")][DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")][Editor(typeof(AboutMailreaderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      // Fixed text; the setter discards assignments, so reads never change.
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set { }
    }

    #region Event Declarations
    /// <summary>Allows to work with underlying SBB component.</summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>Reports the completion of a certificate chain validation.</summary>
    [Description("Reports the completion of a certificate chain validation.")]
    public event OnChainValidatedHandler OnChainValidated;
    /// <summary>Asks the application to provide a decryption certificate.</summary>
    [Description("Asks the application to provide a decryption certificate.")]
    public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded;
    /// <summary>Reports information about errors during e-mail message loading, parsing or saving.</summary>
    [Description("Reports information about errors during e-mail message loading, parsing or saving.")]
    public event OnErrorHandler OnError;
    /// <summary>Handles remote or external decryption.</summary>
    [Description("Handles remote or external decryption.")]
    public event OnExternalDecryptHandler OnExternalDecrypt;
    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    /// <summary>Signifies the start of signature validation.</summary>
    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;
    /// <summary>Marks the completion of the signature validation routine.</summary>
    [Description("Marks the completion of the signature validation routine.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;
    #endregion

    #region Event Delegates
    public delegate void OnSupercoreInterceptHandler(object sender, MailreaderSupercoreInterceptEventArgs e);
    public delegate void OnChainValidatedHandler(object sender, MailreaderChainValidatedEventArgs e);
    public delegate void OnDecryptionInfoNeededHandler(object sender, MailreaderDecryptionInfoNeededEventArgs e);
    public delegate void OnErrorHandler(object sender, MailreaderErrorEventArgs e);
    public delegate void OnExternalDecryptHandler(object sender, MailreaderExternalDecryptEventArgs e);
    public delegate void OnNotificationHandler(object sender, MailreaderNotificationEventArgs e);
    public delegate void OnSignatureFoundHandler(object sender, MailreaderSignatureFoundEventArgs e);
    public delegate void OnSignatureValidatedHandler(object sender, MailreaderSignatureValidatedEventArgs e);
    #endregion

    #region Event Invokers
    /// <summary>
    /// Optional control used to marshal event handlers. When null, every handler runs on the thread
    /// that raised the event.
    /// </summary>
    private System.Windows.Forms.Control invoker = null;

    [Description("If set to a valid "+"Control"+", all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public Control InvokeThrough {
      // Plain field access with no validation. A disposed or not-yet-created control can be stored
      // here, and its `InvokeRequired` is consulted on each event raise.
      get {
        return invoker;
      }
      set {
        invoker = value;
      }
    }

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Stored by `obj` through `O()` and `a(value)` rather than in a field here. The event
      // invokers lock the private `syncObj` field, not this property.
      get {
         return obj.O();
      }
      set {
        obj.a(value);
      }
    }

    /// <summary>
    /// Raised from the engine side. Every `Fire*` method follows the same pattern: do nothing
    /// without subscribers, build the args with `obj.IP()` as `Charset`, run the handler directly
    /// or through `invoker`, and convert a handler exception into a zi reported to `OnError` and
    /// then to `obj.f`.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // With no subscribers the method returns at once, so neither `obj.IP()` nor the argument
      // object is evaluated.
      if (OnSupercoreIntercept != null) {
        MailreaderSupercoreInterceptEventArgs e = new MailreaderSupercoreInterceptEventArgs();
        e.Charset = obj.IP();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          // `InvokeRequired` is true when the current thread is not the one that created
          // `invoker`'s handle. In that case the handler is queued onto that thread instead of
          // being called here.
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              // Holding `syncObj` for the whole marshalled call serializes it with any other code
              // that locks the same object, including other `Fire*` methods raised from other
              // threads.
              IAsyncResult handle = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{this, e});
              // Loops calling `zz.H(syncObj, 10)` until the async handle reports completion, so
              // this thread does not continue until the UI-thread handler has finished.
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          // Any exception from the handler call path is wrapped with error code -1 and a message
          // naming the event, for example "An unhandled error occurred in the SupercoreIntercept
          // event handler: " followed by the original message.
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
		  if (OnError != null) {
		    MailreaderErrorEventArgs ex3 = new MailreaderErrorEventArgs();
		    ex3._ErrorCode = ex2.p();
		    ex3._Description = ex2.W();
			OnError(this, ex3);
  		  }
          // `obj.f` receives the wrapped error after `OnError`, so both the application and the
          // engine see a handler failure.
          obj.f(ex2);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails) {
      // Carries the subject RDN with the numeric result and details of a chain validation to the
      // handler; nothing is copied back afterwards.
      if (OnChainValidated != null) {
        MailreaderChainValidatedEventArgs e = new MailreaderChainValidatedEventArgs();
        e.Charset = obj.IP();
        e._SubjectRDN = subjectRDN;
        e._ValidationResult = validationResult;
        e._ValidationDetails = validationDetails;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult handle = invoker.BeginInvoke(OnChainValidated, new object[]{this, e});
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnChainValidated(this, e);
        }
        catch (Exception ex) {
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
		  if (OnError != null) {
		    MailreaderErrorEventArgs ex3 = new MailreaderErrorEventArgs();
		    ex3._ErrorCode = ex2.p();
		    ex3._Description = ex2.W();
			OnError(this, ex3);
  		  }
          obj.f(ex2);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDecryptionInfoNeeded(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID) {
      // Passes the issuer RDN, serial number and subject key ID arrays to the handler by
      // reference, with no copy made here.
      if (OnDecryptionInfoNeeded != null) {
        MailreaderDecryptionInfoNeededEventArgs e = new MailreaderDecryptionInfoNeededEventArgs();
        e.Charset = obj.IP();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult handle = invoker.BeginInvoke(OnDecryptionInfoNeeded, new object[]{this, e});
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnDecryptionInfoNeeded(this, e);
        }
        catch (Exception ex) {
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + ex.Message);
		  if (OnError != null) {
		    MailreaderErrorEventArgs ex3 = new MailreaderErrorEventArgs();
		    ex3._ErrorCode = ex2.p();
		    ex3._Description = ex2.W();
			OnError(this, ex3);
  		  }
          obj.f(ex2);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // Unlike the other invokers, a failure inside an `OnError` handler is not reported to
      // `OnError` again, which would recurse. The wrapped error goes only to `obj.f`.
      if (OnError != null) {
        MailreaderErrorEventArgs e = new MailreaderErrorEventArgs();
        e.Charset = obj.IP();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult handle = invoker.BeginInvoke(OnError, new object[]{this, e});
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnError(this, e);
        }
        catch (Exception ex) {
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.f(ex2);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
      // `data` is a one-element in/out array and must hold at least one element, or indexing
      // `data[0]` throws before the handler runs.
      if (OnExternalDecrypt != null) {
        MailreaderExternalDecryptEventArgs e = new MailreaderExternalDecryptEventArgs();
        e.Charset = obj.IP();
        e._OperationId = operationId;
        e._Algorithm = algorithm;
        e._Pars = pars;
        e._EncryptedData = encryptedData;
        // Seeds the handler's `Data` with the caller's current value, so a handler that does not
        // set it returns that value unchanged.
        e._Data = data[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult handle = invoker.BeginInvoke(OnExternalDecrypt, new object[]{this, e});
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnExternalDecrypt(this, e);
        }
        catch (Exception ex) {
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
		  if (OnError != null) {
		    MailreaderErrorEventArgs ex3 = new MailreaderErrorEventArgs();
		    ex3._ErrorCode = ex2.p();
		    ex3._Description = ex2.W();
			OnError(this, ex3);
  		  }
          obj.f(ex2);
        }
        // Runs after the `try`/`catch`, so `Data` is copied back even when the handler threw. For
        // example, a handler that sets `Data` to `"abc"` and then throws still leaves `data[0] ==
        // "abc"`.
        data[0] = e._Data;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        MailreaderNotificationEventArgs e = new MailreaderNotificationEventArgs();
        e.Charset = obj.IP();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult handle = invoker.BeginInvoke(OnNotification, new object[]{this, e});
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnNotification(this, e);
        }
        catch (Exception ex) {
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
		  if (OnError != null) {
		    MailreaderErrorEventArgs ex3 = new MailreaderErrorEventArgs();
		    ex3._ErrorCode = ex2.p();
		    ex3._Description = ex2.W();
			OnError(this, ex3);
  		  }
          obj.f(ex2);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
      // `validateSignature` and `validateChain` are one-element in/out arrays. The handler sees
      // their first elements, and its final choices are written back to them.
      if (OnSignatureFound != null) {
        MailreaderSignatureFoundEventArgs e = new MailreaderSignatureFoundEventArgs();
        e.Charset = obj.IP();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        // Both flags start from the values the caller supplied, so an untouched handler keeps
        // them. For example, `{true}` stays `{true}`.
        e._ValidateSignature = validateSignature[0];
        e._ValidateChain = validateChain[0];
        try {
          if ((invoker != null && invoker.InvokeRequired)) {
            lock(syncObj) {
              IAsyncResult handle = invoker.BeginInvoke(OnSignatureFound, new object[]{this, e});
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnSignatureFound(this, e);
        }
        catch (Exception ex) {
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
		  if (OnError != null) {
		    MailreaderErrorEventArgs ex3 = new MailreaderErrorEventArgs();
		    ex3._ErrorCode = ex2.p();
		    ex3._Description = ex2.W();
			OnError(this, ex3);
  		  }
          obj.f(ex2);
        }
        // Executed after the `catch` as well, so values set before a handler exception still take
        // effect. For example, a handler setting `ValidateChain` to false makes `validateChain[0]`
        // false.
        validateSignature[0] = e._ValidateSignature;
        validateChain[0] = e._ValidateChain;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
      // Reports the outcome of a signature check with the signer's identifiers and an integer
      // result; nothing is copied back afterwards.
      if (OnSignatureValidated != null) {
        MailreaderSignatureValidatedEventArgs e = new MailreaderSignatureValidatedEventArgs();
        e.Charset = obj.IP();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._ValidationResult = validationResult;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult handle = invoker.BeginInvoke(OnSignatureValidated, new object[]{this, e});
              while (!handle.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(handle);
            }
          }
          else
            OnSignatureValidated(this, e);
        }
        catch (Exception ex) {
          zi ex2 = new zi(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
		  if (OnError != null) {
		    MailreaderErrorEventArgs ex3 = new MailreaderErrorEventArgs();
		    ex3._ErrorCode = ex2.p();
		    ex3._Description = ex2.W();
			OnError(this, ex3);
  		  }
          obj.f(ex2);
        }
      }
    }
    #endregion

    /// <summary>
    /// Read-only view. Every header and list getter in this class follows one pattern: ask `obj`,
    /// wrap a non-null result in a new wrapper, pass null through, and rethrow zi as a public
    /// exception type.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Provides access to Message's attachments.")]
    [Category("MailReader")]
    public MailAttachmentList Attachments{
      get {
        try {
          Qwx retVal = obj.M();
          // A new wrapper is built on every read, so two reads return different wrapper instances
          // over the same underlying object.
          return (retVal == null)? null : new MailAttachmentList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The contents of the BCC header field of the Message.")]
    [Category("MailReader")]
    public MailAddressList Bcc{
      // Same wrapping pattern as `Attachments`, over the address list that `obj.i()` returns.
      get {
        try {
          QwL retVal = obj.i();
          return (retVal == null)? null : new MailAddressList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Category("MailReader")]
    public CertificateList BlockedCertificates{
      // Passes the list's underlying object to `obj`, and null clears it. Only zi is translated; a
      // failed cast to `QnT` surfaces as `InvalidCastException`.
      set {
        try {
          obj.Pm((value == null)?null:(sbx220w.QnT)value.GetUnderlyingObject());
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      get {
        try {
          QnT retVal = obj.J();
          return (retVal == null)? null : new CertificateList(retVal, false, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The value of the CC header field of the Message.")]
    [Category("MailReader")]
    public MailAddressList Cc{
      get {
        try {
          QwL retVal = obj.Y();
          return (retVal == null)? null : new MailAddressList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The certificate to be used for decryption.")]
    [Category("MailReader")]
    public Certificate DecryptionCertificate{
      set {
        try {
          // `Unwrap()` hands `obj` the inner certificate object, so the engine uses that same
          // object rather than this wrapper.
          obj.Ps((value == null)?null:value.Unwrap());
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      // Returns a new `Certificate` wrapper per read, or null when `obj` has none.
      get {
        try {
          Qnc retVal = obj.n();
          return (retVal == null)? null : new Certificate(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    /// <summary>
    /// Follows the component-model `ShouldSerialize&lt;Name&gt;` convention. It reads the property
    /// through its getter, so a zi from `obj.n()` surfaces here as the wrapped exception.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeDecryptionCertificate() {
      return !(DecryptionCertificate == null);
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Provides access to external signing and DC parameters.")]
    [ReadOnly(true)]
    [Category("MailReader")]
    public ExternalCrypto ExternalCrypto{
      // Returns a fresh wrapper per read; changes made through it reach the underlying object that
      // `obj.S()` returns.
      get {
        try {
          QOQ retVal = obj.S();
          return (retVal == null)? null : new ExternalCrypto(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    /// <summary>
    /// Returning false means designers never persist this property, which matches its
    /// `[ReadOnly(true)]` marking.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Contains the value of the From header of the Message.")]
    [Category("MailReader")]
    public MailAddressList From{
      get {
        try {
          QwL retVal = obj.d();
          return (retVal == null)? null : new MailAddressList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional certificates for chain validation.")]
    [Category("MailReader")]
    public CertificateList KnownCertificates{
      // Same conversion as `BlockedCertificates`, but stored through `obj.PF`. A null value passes
      // null to `obj.PF`.
      set {
        try {
          obj.PF((value == null)?null:(sbx220w.QnT)value.GetUnderlyingObject());
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      get {
        try {
          QnT retVal = obj.GX();
          return (retVal == null)? null : new CertificateList(retVal, false, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional CRLs for chain validation.")]
    [Category("MailReader")]
    public CRLList KnownCRLs{
      // Casts the list's underlying object to `Qnv` before storing it, with null passed through as
      // is.
      set {
        try {
          obj.Pr((value == null)?null:(sbx220w.Qnv)value.GetUnderlyingObject());
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      get {
        try {
          Qnv retVal = obj.GG();
          return (retVal == null)? null : new CRLList(retVal, false, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional OCSP responses for chain validation.")]
    [Category("MailReader")]
    public OCSPResponseList KnownOCSPs{
      // Casts the list's underlying object to `QnH` before storing it, with null passed through as
      // is.
      set {
        try {
          obj.Pc((value == null)?null:(sbx220w.QnH)value.GetUnderlyingObject());
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      get {
        try {
          QnH retVal = obj.Gl();
          return (retVal == null)? null : new OCSPResponseList(retVal, false, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The message that is currently stored in the component.")]
    [Category("MailReader")]
    public MailMessage Message{
      // Replaces the engine's current message with the unwrapped inner object of `value`, or with
      // null.
      set {
        try {
          obj.Pw((value == null)?null:value.Unwrap());
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      get {
        try {
          QwD retVal = obj.Go();
          return (retVal == null)? null : new MailMessage(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    /// <summary>
    /// Reads `Message`, so it goes through `obj.Go()` and the same zi translation as the getter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeMessage() {
      return !(Message == null);
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Contains secondary headers of the mail message.")]
    [Category("MailReader")]
    public StringNameValuePairList OtherHeaders{
      get {
        try {
          Qyi retVal = obj.GP();
          return (retVal == null)? null : new StringNameValuePairList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The proxy server settings.")]
    [ReadOnly(true)]
    [Category("MailReader")]
    public ProxySettings Proxy{
      // Wrapper over the object that `obj.Gc()` returns; settings changed through it reach that
      // object.
      get {
        try {
          Dv retVal = obj.Gc();
          return (retVal == null)? null : new ProxySettings(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return false;
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The value of the Reply-To header field of the Message.")]
    [Category("MailReader")]
    public MailAddressList ReplyTo{
      get {
        try {
          QwL retVal = obj.Gk();
          return (retVal == null)? null : new MailAddressList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Contains the Message's security info.")]
    [ReadOnly(true)]
    [Category("MailReader")]
    public MailSecurityInfo SecurityInfo{
      get {
        try {
          // Security details are wrapped fresh on each read from whatever `obj.Gf()` currently
          // returns.
          QrG retVal = obj.Gf();
          return (retVal == null)? null : new MailSecurityInfo(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSecurityInfo() {
      return false;
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The value of the Sender header field of the Message.")]
    [ReadOnly(true)]
    [Category("MailReader")]
    public MailAddress Sender{
      get {
        try {
          // Single address rather than a list; null when `obj.GM()` returns none.
          Qwb retVal = obj.GM();
          return (retVal == null)? null : new MailAddress(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSender() {
      return false;
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The value of the To header field of the Message.")]
    [Category("MailReader")]
    public MailAddressList SendTo{
      get {
        try {
          QwL retVal = obj.GB();
          return (retVal == null)? null : new MailAddressList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The certificate of the signature creator.")]
    [ReadOnly(true)]
    [Category("MailReader")]
    public Certificate SigningCertificate{
      get {
        try {
          // Read-only here. The value comes from `obj.Ge()` and is wrapped per read.
          Qnc retVal = obj.Ge();
          return (retVal == null)? null : new Certificate(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      return false;
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Manages network connection settings.")]
    [ReadOnly(true)]
    [Category("MailReader")]
    public SocketSettings SocketSettings{
      get {
        try {
          Db retVal = obj.Gi();
          return (retVal == null)? null : new SocketSettings(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    [Category("MailReader")]
    public TLSSettings TLSSettings{
      get {
        try {
          zQ retVal = obj.Gv();
          return (retVal == null)? null : new TLSSettings(retVal);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("A list of trusted certificates for chain validation.")]
    [Category("MailReader")]
    public CertificateList TrustedCertificates{
      set {
        try {
          obj.PU((value == null)?null:(sbx220w.QnT)value.GetUnderlyingObject());
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      get {
        try {
          QnT retVal = obj.Gu();
          return (retVal == null)? null : new CertificateList(retVal, false, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Contains a list of certificates used during the chain validation routine.")]
    [Category("MailReader")]
    public CertificateList UsedCertificates{
      // Unlike the settable certificate lists, this getter passes true as the second wrapper
      // argument, the same as the header lists do.
      get {
        try {
          QnT retVal = obj.GJ();
          return (retVal == null)? null : new CertificateList(retVal, true, 0);
        }
        catch(zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Reserved.")]
    [Category("MailReader")]
    public bool FIPSMode{
      // Reaches `obj` through a cast to `sbx220w.zp` rather than a direct member call on `Qrf`.
      set {
        try {
          ((sbx220w.zp)this.obj).d(value);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      get {
        try {
          return ((sbx220w.zp)this.obj).d();
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Makes the component tolerant to chain validation errors.")]
    [Category("MailReader")]
    public bool IgnoreChainValidationErrors{
      set {
        try {
          // Sets the flag through `obj.Pe`, the same call the constructor makes with false.
          obj.Pe(value);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      get {
        try {
          return obj.Z();
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Switches the component to the offline mode.")]
    [Category("MailReader")]
    public bool OfflineMode{
      set {
        try {
          obj.Pl(value);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      get {
        try {
          return obj.Gw();
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("")]
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [Category("MailReader")]
    public string Profile{
      set {
        try {
          // The string is passed to `obj.PX` unchanged; the constructor starts it at the empty
          // string.
          obj.PX(value);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      get {
        try {
          return obj.GQ();
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(MailreaderRevocationChecks.crcAuto)]
    [Description("Specifies the kind(s) of revocation check to perform.")]
    [Category("MailReader")]
    public MailreaderRevocationChecks RevocationCheck{
      set {
        try {
          // Stored as the enum's integer value. Reading casts the integer back, and C# allows the
          // cast even when the number matches no named member.
          obj.Pi((int)value);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      get {
        try {
          return (MailreaderRevocationChecks)obj.GA();
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("")]
    [Description("The time point at which signature validity is to be established.")]
    [Category("MailReader")]
    public string ValidationMoment {
      set {
        try {
          // Stored as a plain string with no parsing here; the constructor starts it at empty.
          obj.Py(value);
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
      get {
        try {
          return obj.GY();
        }
        catch(zi e) {
          throw new SecureBlackboxMailreaderException(e);
        }
      }
    }

    /// <summary>Processes an additional configuration string. Used internally.</summary>
    public string Config(string configurationString) {
      // One-time licensing step shared by every public method in this block. The first call made
      // while `rtk_pass` is false passes `rtk` to `f.L`, even when `rtk` is null, and later calls
      // skip it.
      if(!rtk_pass) {
        sbx220w.f.L(301, typeof(Mailreader), rtk);
        rtk_pass = true;
      }
      // Compared with case-sensitive string equality; only the exact text `"NodeID"` bypasses
      // `obj` and returns `sbx220w.r.A()`.
      if(configurationString == "NodeID") return sbx220w.r.A();
      try {
        // Every other string goes to `obj` through the `sbx220w.zp` cast, and its zi is translated
        // like the property setters' errors are.
        return ((sbx220w.zp)obj).S(configurationString);
      }
      catch(zi e) {
        throw new SecureBlackboxMailreaderException(e);
      }
    }

    /// <summary>Performs an additional action. Used internally.</summary>
    public string DoAction(string actionID, string actionParams) {
      if(!rtk_pass) {
        sbx220w.f.L(301, typeof(Mailreader), rtk);
        rtk_pass = true;
      }
      try {
        // Action ID and parameters are forwarded unchanged, and the engine's string result is
        // returned as is.
        return obj.kA(actionID, actionParams);
      }
      catch(zi e) {
        throw new SecureBlackboxMailreaderException(e);
      }
    }
    /// <summary>
    /// Returns whatever integer `obj.Ph` produces for the ID; no range check is made here.
    /// </summary>
    public int FindAttachment(string ID) {
      if(!rtk_pass) {
        sbx220w.f.L(301, typeof(Mailreader), rtk);
        rtk_pass = true;
      }
      try {
        return obj.Ph(ID);
      }
      catch(zi e) {
        throw new SecureBlackboxMailreaderException(e);
      }
    }

    /// <summary>
    /// Loads a message from a byte array. Afterwards the header, attachment and security getters
    /// read from what `obj` parsed, and the engine may raise `Fire*` callbacks during the load.
    /// </summary>
    public void LoadFromBytes(byte[] messageBytes) {
      if(!rtk_pass) {
        sbx220w.f.L(301, typeof(Mailreader), rtk);
        rtk_pass = true;
      }
      try {
        obj.Pb(messageBytes);
      }
      catch(zi e) {
        throw new SecureBlackboxMailreaderException(e);
      }
    }
    /// <summary>
    /// Same flow as `LoadFromBytes`, with the file name passed to `obj.PN` unchanged.
    /// </summary>
    public void LoadFromFile(string filename) {
      if(!rtk_pass) {
        sbx220w.f.L(301, typeof(Mailreader), rtk);
        rtk_pass = true;
      }
      try {
        obj.PN(filename);
      }
      catch(zi e) {
        throw new SecureBlackboxMailreaderException(e);
      }
    }
    /// <summary>
    /// The stream is passed to `obj.PT` as is; its position and disposal are left to the caller and
    /// the engine.
    /// </summary>
    public void LoadFromStream(System.IO.Stream stream) {
      if(!rtk_pass) {
        sbx220w.f.L(301, typeof(Mailreader), rtk);
        rtk_pass = true;
      }
      try {
        obj.PT(stream);
      }
      catch(zi e) {
        throw new SecureBlackboxMailreaderException(e);
      }
    }
  }
}
