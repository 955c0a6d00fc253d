/*
 * Exposes an XAdES signing component as a Windows Forms designer component that forwards most
 * properties and methods to one inner object, created in the constructor with this component and a
 * shared lock object. Each forwarding member catches the inner library's zi exception and rethrows
 * it as a SecureBlackbox exception type, while other exception types pass through unchanged. The
 * public Fire methods turn callbacks into .NET events: they copy inputs into an args object,
 * optionally run the handler on the InvokeThrough control, and copy writable fields back into
 * one-element arrays. The constructor runs a LicenseManager or runtime-key step, and any method
 * called while that step is still pending first runs a one-time call to f.L.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Security.Permissions;

namespace nsoftware.SecureBlackbox {

  /// <summary><para>Implements XML Advanced Electronic Signatures (XAdES).</para></summary>
  [DefaultEvent("OnTLSShutdown")]
  [LicenseProvider(typeof(XadessignerExtraValues))]
  public class Xadessigner : System.ComponentModel.Component, System.IDisposable, sbx220w.QcU, sbx220w.QcG, sbx220w.xy, sbx220w.xw, sbx220w.za {

    /// <summary>
    /// The inner object that nearly every property, method and Fire wrapper delegates to; it is
    /// created once in the constructor and disposed in MyDispose.
    /// </summary>
    private sbx220w.QcK obj;
    /// <summary>
    /// Lock object given to the inner object at construction; the Fire methods hold it while they
    /// wait for a handler marshalled through InvokeThrough.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key from the constructor or the RuntimeLicense setter; it is null when none has been
    /// given, and the methods still pass that null to f.L.
    /// </summary>
    private string rtk;

    /// <summary>
    /// License returned by LicenseManager.Validate on the plain validation path, kept so MyDispose
    /// can dispose it; it stays null on the other constructor paths.
    /// </summary>
    System.ComponentModel.License lob;
    /// <summary>
    /// Shared key for LicenseManager.LockContext and UnlockContext, so that the swapped license
    /// context is locked with and released by the same object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static slot read first by GetHttpContext before it falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Always returns null; GetHttpContext uses it as the fallback when httpCtx is null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set, otherwise the base lookup; any exception during the lookup
    /// yields null, and the constructor then skips its context-swapping branch.
    /// </summary>
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); }
      catch { return null; }
    }

    /// <summary>
    /// Default constructor: no container and no runtime key, so licensing falls to the
    /// LicenseManager branches of the main constructor.
    /// </summary>
    public Xadessigner() : this(null, null) {}

    /// <summary>
    /// Supplying a runtime key takes the key branch in the main constructor, unless the Qyy.H()
    /// check there returns true first.
    /// </summary>
    public Xadessigner(string rtk) : this(null, rtk) {}

    /// <summary>
    /// Designer constructor: the component is added to the container, with no runtime key.
    /// </summary>
    public Xadessigner(System.ComponentModel.IContainer container) : this(container, null) {}
    
    /// <summary>
    /// Set once the one-time key step has run. Every method in the Methods region checks it and,
    /// when it is false, calls f.L with the type and key before setting it, so that call happens at
    /// most once per instance.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Main constructor. The order matters: container registration and c.L come first, then the
    /// inner object is built and given its defaults, and only after that does the licensing branch
    /// run, which may return early.
    /// </summary>
    public Xadessigner(System.ComponentModel.IContainer container, string rtk) {
      // Registering with the container lets the container's own disposal call Dispose on this
      // component.
      if (container != null) container.Add(this);
      sbx220w.c.L(); 
      try {
        // The same syncObj instance goes to the inner object and is locked by the Fire methods, so
        // both sides use one lock.
        syncObj = new object();
        // The inner object receives this component, whose class implements the sbx220w interfaces
        // listed on its declaration.
        obj = new sbx220w.QcK(this, syncObj);
        // These calls reach the same inner setters that AutoValidateSignatures, DataFile,
        // DataType, DataURI, Encoding, FIPSMode, IgnoreChainValidationErrors, InputFile,
        // OfflineMode, OutputFile, Profile, RevocationCheck, TimestampServer and ValidationMoment
        // use, in that order; the boolean and string values match those properties' DefaultValue
        // attributes.
        obj.Qp(false);
        obj.Ih("");
        obj.Ie(0);
        obj.IP("");
        obj.R("");
        obj.d(false);
        obj.QT(false);
        obj.b("");
        obj.Qc(false);
        obj.Qy("");
        obj.QH("");
        obj.QJ(1);
        obj.Qa("");
        // This is the last default. A zi thrown by any call above skips the remaining defaults and
        // is swallowed by the catch, so the constructor still goes on to the licensing branches.
        obj.Qv("");
      } catch (sbx220w.zi) { }
      
      // When Qyy.H() returns true, the key step is marked done and the constructor returns,
      // skipping both the runtime-key and LicenseManager paths, so lob stays null.
      if (sbx220w.Qyy.H()) {
        rtk_pass = true;
        return;
      }
      
      // A supplied key is stored, passed to f.L and c.A, and marks the key step done, so methods
      // won't repeat it. Only null is tested, so an empty string also takes this branch, and
      // RuntimeLicense will later still ask f.S for a key.
      if (rtk != null) {
        this.rtk = rtk;
        sbx220w.f.L(782, typeof(Xadessigner), rtk);
        rtk_pass = true; 
        sbx220w.c.A(rtk); 
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // CurrentContext is process-wide, so locking the LicenseManager type serializes this swap
        // with other threads running the same block.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // Saved so the finally block can put the caller's context back whatever happens inside
          // the try.
          System.ComponentModel.LicenseContext licenseContextPrev = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // Installs a new sbx220w.O as the context for the duration of the Validate call.
            System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
            // Locks the context with licenseManagerLock, so CurrentContext cannot be reassigned
            // until UnlockContext is called with the same key.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // The License returned here is not kept, and any exception from this try, including a
            // LicenseException, is swallowed by the empty catch, so this path does not fail
            // construction.
            System.ComponentModel.LicenseManager.Validate(typeof(Xadessigner), this);
          } catch (Exception) {
          } finally {
            // Unlocking must come before the restore below, because the CurrentContext setter
            // throws while the context is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            // Restores the caller's context, so code running after construction sees the same
            // license context as before.
            System.ComponentModel.LicenseManager.CurrentContext = licenseContextPrev;
          }
        }
      } else {
        // Default path: LicenseManager.Validate throws LicenseException when the provider rejects
        // the type, and that exception propagates out of the constructor; on success the License
        // is kept in lob for disposal.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Xadessigner), this);
      }
    }

    /// <summary>
    /// Releases the license first, then the inner object; lob is set to null, so a second call
    /// skips disposing it again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      // obj is null only if constructing the inner object threw inside the constructor's try; the
      // null check covers that case.
      if (obj != null) obj.Dispose();
    }

    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    [DefaultValue("")]
    [Browsable(false)]
    [Category("XAdESSigner")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the cached key when it is non-empty. Otherwise it asks f.S for one, caches the
      // result and hands a non-empty result to c.A, returning an empty string rather than null.
      get {
        if (rtk != null && (rtk.Length > 0)) return rtk;

	      // Any exception from f.S is swallowed. rtk then keeps its previous null or empty value,
	      // and the getter returns an empty string.
	      try {
          // state is passed by reference to f.S and is not read afterwards.
          int state = 0;
	        rtk = sbx220w.f.S(782, typeof(Xadessigner), ref state);
        } catch (Exception) { }

        if (!System.String.IsNullOrEmpty(rtk)) {
          sbx220w.c.A(rtk);
        }

        // Converts null to an empty string, so callers and the designer never see null from this
        // getter.
        return rtk == null ? "" : rtk;
      }
      // Setter rules: "-" clears the key and passes an empty string to c.A; any other non-empty
      // value replaces the key; null or an empty string is ignored. For example, assigning ""
      // after "K1" still leaves "K1". rtk_pass is not touched, so a pending first-call step in a
      // method still runs.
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

    /// <summary>Release resources</summary>
    protected override void Dispose(bool disposing) {
      // base.Dispose runs in the finally, so Component's own cleanup still happens if releasing
      // the license or the inner object throws. The disposing flag is not consulted, so MyDispose
      // runs whichever way Dispose is reached.
      try { MyDispose(); } finally { base.Dispose(disposing); }
    }

    /// <summary>Information about the component.</summary>
    [Editor(typeof(AboutXadessignerTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // Fixed build banner; the setter discards any value assigned to it.
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set { }
    }

    #region Event Declarations

    /// <summary>Allows to work with underlying SBB component.</summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>Fires when there is a need to download a chain element from an online source.</summary>
    [Description("Fires when there is a need to download a chain element from an online source.")]
    public event OnChainElementDownloadHandler OnChainElementDownload;
    /// <summary>Fires when an element required to validate the chain was not located.</summary>
    [Description("Fires when an element required to validate the chain was not located.")]
    public event OnChainElementNeededHandler OnChainElementNeeded;
    /// <summary>This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.</summary>
    [Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
    public event OnChainElementStoreHandler OnChainElementStore;
    /// <summary>Reports the completion of a certificate chain validation.</summary>
    [Description("Reports the completion of a certificate chain validation.")]
    public event OnChainValidatedHandler OnChainValidated;
    /// <summary>This event is fired multiple times during chain validation to report various stages of the validation procedure.</summary>
    [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
    public event OnChainValidationProgressHandler OnChainValidationProgress;
    /// <summary>This event is fired when the document has been loaded into memory.</summary>
    [Description("This event is fired when the document has been loaded into memory.")]
    public event OnDocumentLoadedHandler OnDocumentLoaded;
    /// <summary>Information about errors during signing.</summary>
    [Description("Information about errors during signing.")]
    public event OnErrorHandler OnError;
    /// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    /// <summary>Reports the XML element that is currently being processed.</summary>
    [Description("Reports the XML element that is currently being processed.")]
    public event OnFormatElementHandler OnFormatElement;
    /// <summary>Reports XML text that is currently being processed.</summary>
    [Description("Reports XML text that is currently being processed.")]
    public event OnFormatTextHandler OnFormatText;
    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    /// <summary>Marks the end of a reference validation.</summary>
    [Description("Marks the end of a reference validation.")]
    public event OnReferenceValidatedHandler OnReferenceValidated;
    /// <summary>Asks the application to resolve a reference.</summary>
    [Description("Asks the application to resolve a reference.")]
    public event OnResolveReferenceHandler OnResolveReference;
    /// <summary>Signifies the start of signature validation.</summary>
    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;
    /// <summary>Marks the completion of the signature validation routine.</summary>
    [Description("Marks the completion of the signature validation routine.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;
    /// <summary>Signifies the start of a timestamp validation routine.</summary>
    [Description("Signifies the start of a timestamp validation routine.")]
    public event OnTimestampFoundHandler OnTimestampFound;
    /// <summary>Fires when the component is ready to request a timestamp from an external TSA.</summary>
    [Description("Fires when the component is ready to request a timestamp from an external TSA.")]
    public event OnTimestampRequestHandler OnTimestampRequest;
    /// <summary>Reports the completion of the timestamp validation routine.</summary>
    [Description("Reports the completion of the timestamp validation routine.")]
    public event OnTimestampValidatedHandler OnTimestampValidated;
    /// <summary>Fires when a remote TLS party requests a client certificate.</summary>
    [Description("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded;
    /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;
    /// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
    [Description("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;
    /// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;
    /// <summary>Reports the graceful closure of a TLS connection.</summary>
    [Description("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown;
    #endregion

    #region Event Wrappers

    //
    // Event wrappers
    //

    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>    
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public Control InvokeThrough {
      // The control used to marshal event handlers; null means every handler runs on the thread
      // that called the Fire method.
      get { return invoker; }
      set { invoker = value; }
    }
    /// <summary>
    /// Backing field for InvokeThrough; every Fire method reads it without taking a lock.
    /// </summary>
    private Control invoker = null;

    /// <summary>
    /// You can use the SyncRoot to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
      // SyncRoot is read and written through the inner object cast to zp, and this class keeps no
      // copy of it; the Fire methods lock syncObj, not this value.
      get { return ((sbx220w.zp)obj).O(); }
      set { ((sbx220w.zp)obj).a(value); }
    }

    /// <summary>
    /// Raises OnSupercoreIntercept with the operation id, the id string and a raw object, and
    /// copies nothing back. It shows the shape that every Fire method shares: return at once
    /// without a handler, fill an args object, run the handler directly or through InvokeThrough,
    /// then report handler exceptions. EditorBrowsable(Never) hides it from IntelliSense.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // With no subscriber, no args object is built and nothing is copied back, so any out arrays
      // keep the values the caller put in.
      if (OnSupercoreIntercept != null) {
        XadessignerSupercoreInterceptEventArgs e = new XadessignerSupercoreInterceptEventArgs();
        // Charset is filled from the inner object before any event field, as in every Fire method.
        e.Charset = obj.IP();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          // Marshals only when a control is set and InvokeRequired is true. Called on the
          // control's own thread, the handler runs directly, which avoids waiting on a call that
          // could never start.
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              // BeginInvoke queues the handler with this component and the args on the control's
              // thread; this thread then polls IsCompleted under the syncObj lock until it
              // finishes.
              IAsyncResult result = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              // EndInvoke rethrows any exception the handler raised on the control's thread, so
              // marshalled failures reach the same catch as direct ones.
              invoker.EndInvoke(result);
            }
          }
          else OnSupercoreIntercept(this, e);
        }
        catch (Exception e2) {
          // Handler exceptions are wrapped with code -1 and a message naming the event, with the
          // original exception passed along to the wrapper.
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e2.Message);
          // OnError is raised directly on the current thread, not through InvokeThrough, with its
          // code and description taken from the wrapped exception; an exception thrown by that
          // OnError handler leaves this catch block.
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          // The wrapped exception goes to the inner object through f only after OnError has run,
          // so the application hears of it first.
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnChainElementDownload. action is a one-element in/out array: action[0] seeds the
    /// args' Action and receives the handler's value afterwards. A null or empty array throws
    /// before the try, so that exception reaches the caller unwrapped.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
      if (OnChainElementDownload != null) {
        XadessignerChainElementDownloadEventArgs e = new XadessignerChainElementDownloadEventArgs();
        e.Charset = obj.IP();
        e._Kind = kind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        e._Location = location;
        e._Action = action[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnChainElementDownload, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnChainElementDownload(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        // Copied back after the try/catch, so even when the handler threw, action[0] gets whatever
        // Action held at that point, which is the seeded value if the handler set nothing.
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Raises OnChainElementNeeded with the kind and the two RDN strings; there are no out arrays,
    /// so this method returns nothing from the handler to its caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
      if (OnChainElementNeeded != null) {
        XadessignerChainElementNeededEventArgs e = new XadessignerChainElementNeededEventArgs();
        e.Charset = obj.IP();
        e._Kind = kind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnChainElementNeeded, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnChainElementNeeded(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnChainElementStore. The body array reference goes into the args, so a handler that
    /// edits its contents edits the caller's array. URI[0] is in/out, and the handler may replace
    /// the URI.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementStore(int kind, byte[] body, string[] URI) {
      if (OnChainElementStore != null) {
        XadessignerChainElementStoreEventArgs e = new XadessignerChainElementStoreEventArgs();
        e.Charset = obj.IP();
        e._Kind = kind;
        e._Body = body;
        e._URI = URI[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnChainElementStore, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnChainElementStore(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ChainElementStore event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        // Runs after the catch, so a handler that set the URI and then threw still has its URI
        // written back.
        URI[0] = e._URI;
      }
    }
    /// <summary>
    /// Raises OnChainValidated for one chain; the index, subject RDN and two integer result codes
    /// are passed through unchanged, and nothing is written back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails) {
      if (OnChainValidated != null) {
        XadessignerChainValidatedEventArgs e = new XadessignerChainValidatedEventArgs();
        e.Charset = obj.IP();
        e._Index = index;
        e._SubjectRDN = subjectRDN;
        e._ValidationResult = validationResult;
        e._ValidationDetails = validationDetails;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnChainValidated, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnChainValidated(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ChainValidated event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnChainValidationProgress with a string event kind; action[0] is the only value the
    /// handler can return, and it is copied back after the try/catch.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
      if (OnChainValidationProgress != null) {
        XadessignerChainValidationProgressEventArgs e = new XadessignerChainValidationProgressEventArgs();
        e.Charset = obj.IP();
        e._EventKind = eventKind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        e._Action = action[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnChainValidationProgress, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnChainValidationProgress(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Raises OnDocumentLoaded; cancel[0] seeds the args' Cancel and receives its final value, so a
    /// handler can set it to true for the caller to see.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDocumentLoaded(bool[] cancel) {
      if (OnDocumentLoaded != null) {
        XadessignerDocumentLoadedEventArgs e = new XadessignerDocumentLoadedEventArgs();
        e.Charset = obj.IP();
        e._Cancel = cancel[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnDocumentLoaded, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnDocumentLoaded(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        cancel[0] = e._Cancel;
      }
    }
    /// <summary>
    /// Raises OnError itself. Unlike the other Fire methods, its catch does not raise OnError
    /// again, so an exception from the error handler goes only to the inner object through f and
    /// cannot loop back into this method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        XadessignerErrorEventArgs e = new XadessignerErrorEventArgs();
        e.Charset = obj.IP();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnError, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnError(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Error event handler: " + e2.Message);
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnExternalSign with the operation id, hash algorithm, parameters and data strings;
    /// signedData[0] seeds SignedData and receives the handler's result string.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        XadessignerExternalSignEventArgs e = new XadessignerExternalSignEventArgs();
        e.Charset = obj.IP();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnExternalSign, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnExternalSign(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ExternalSign event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        signedData[0] = e._SignedData;
      }
    }
    /// <summary>
    /// Raises OnFormatElement. Both whitespace strings are in/out through their one-element arrays,
    /// while level, path and hasChildElements are inputs only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
      if (OnFormatElement != null) {
        XadessignerFormatElementEventArgs e = new XadessignerFormatElementEventArgs();
        e.Charset = obj.IP();
        e._StartTagWhitespace = startTagWhitespace[0];
        e._EndTagWhitespace = endTagWhitespace[0];
        e._Level = level;
        e._Path = path;
        e._HasChildElements = hasChildElements;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnFormatElement, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnFormatElement(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the FormatElement event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        startTagWhitespace[0] = e._StartTagWhitespace;
        endTagWhitespace[0] = e._EndTagWhitespace;
      }
    }
    /// <summary>
    /// Raises OnFormatText; text[0] is in/out, so the handler can rewrite the text, while textType,
    /// level and path are inputs only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatText(string[] text, int textType, int level, string path) {
      if (OnFormatText != null) {
        XadessignerFormatTextEventArgs e = new XadessignerFormatTextEventArgs();
        e.Charset = obj.IP();
        e._Text = text[0];
        e._TextType = textType;
        e._Level = level;
        e._Path = path;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnFormatText, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnFormatText(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the FormatText event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        text[0] = e._Text;
      }
    }
    /// <summary>
    /// Raises OnNotification with an event id and a parameter string; nothing is copied back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        XadessignerNotificationEventArgs e = new XadessignerNotificationEventArgs();
        e.Charset = obj.IP();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnNotification, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnNotification(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Notification event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnReferenceValidated with the reference's index, ID, URI, type and digest result;
    /// nothing returns to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReferenceValidated(int referenceIndex, string ID, string URI, string refType, bool digestValid) {
      if (OnReferenceValidated != null) {
        XadessignerReferenceValidatedEventArgs e = new XadessignerReferenceValidatedEventArgs();
        e.Charset = obj.IP();
        e._ReferenceIndex = referenceIndex;
        e._ID = ID;
        e._URI = URI;
        e._RefType = refType;
        e._DigestValid = digestValid;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnReferenceValidated, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnReferenceValidated(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnResolveReference with the index and URI; this wrapper copies nothing back to its
    /// caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveReference(int referenceIndex, string URI) {
      if (OnResolveReference != null) {
        XadessignerResolveReferenceEventArgs e = new XadessignerResolveReferenceEventArgs();
        e.Charset = obj.IP();
        e._ReferenceIndex = referenceIndex;
        e._URI = URI;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnResolveReference, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnResolveReference(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ResolveReference event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnSignatureFound. The signer identification values are inputs only, while
    /// validateSignature[0] and validateChain[0] are in/out flags the handler can change. Both
    /// arrays are indexed before the try, so a null or empty one fails before any handler runs.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
      if (OnSignatureFound != null) {
        XadessignerSignatureFoundEventArgs e = new XadessignerSignatureFoundEventArgs();
        e.Charset = obj.IP();
        e._Index = index;
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        e._ValidateSignature = validateSignature[0];
        e._ValidateChain = validateChain[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnSignatureFound, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnSignatureFound(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the SignatureFound event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        // Both flags are written back, signature flag then chain flag, even after a handler
        // exception.
        validateSignature[0] = e._ValidateSignature;
        validateChain[0] = e._ValidateChain;
      }
    }
    /// <summary>
    /// Raises OnSignatureValidated with the index, signer identification and integer result;
    /// nothing is copied back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
      if (OnSignatureValidated != null) {
        XadessignerSignatureValidatedEventArgs e = new XadessignerSignatureValidatedEventArgs();
        e.Charset = obj.IP();
        e._Index = index;
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._ValidationResult = validationResult;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnSignatureValidated, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnSignatureValidated(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the SignatureValidated event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnTimestampFound in the same way as FireSignatureFound, with validateTimestamp[0] and
    /// validateChain[0] as the in/out flags.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
      if (OnTimestampFound != null) {
        XadessignerTimestampFoundEventArgs e = new XadessignerTimestampFoundEventArgs();
        e.Charset = obj.IP();
        e._Index = index;
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        e._ValidateTimestamp = validateTimestamp[0];
        e._ValidateChain = validateChain[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTimestampFound, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTimestampFound(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TimestampFound event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        validateTimestamp[0] = e._ValidateTimestamp;
        validateChain[0] = e._ValidateChain;
      }
    }
    /// <summary>
    /// Raises OnTimestampRequest. timestampResponse[0] and suppressDefault[0] are in/out, so the
    /// handler can supply a response string and set the suppress flag; the TSA and request strings
    /// are inputs only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
      if (OnTimestampRequest != null) {
        XadessignerTimestampRequestEventArgs e = new XadessignerTimestampRequestEventArgs();
        e.Charset = obj.IP();
        e._TSA = TSA;
        e._TimestampRequest = timestampRequest;
        e._TimestampResponse = timestampResponse[0];
        e._SuppressDefault = suppressDefault[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTimestampRequest, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTimestampRequest(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TimestampRequest event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        // Both values come back even if the handler threw, so a partly set response may be
        // returned along with the flag.
        timestampResponse[0] = e._TimestampResponse;
        suppressDefault[0] = e._SuppressDefault;
      }
    }
    /// <summary>
    /// Raises OnTimestampValidated with the timestamp's identification, its time string and three
    /// integer result codes; nothing is copied back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
      if (OnTimestampValidated != null) {
        XadessignerTimestampValidatedEventArgs e = new XadessignerTimestampValidatedEventArgs();
        e.Charset = obj.IP();
        e._Index = index;
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._Time = time;
        e._ValidationResult = validationResult;
        e._ChainValidationResult = chainValidationResult;
        e._ChainValidationDetails = chainValidationDetails;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTimestampValidated, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTimestampValidated(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TimestampValidated event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnTLSCertNeeded with the host and a CA names string; there are no out arrays.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if (OnTLSCertNeeded != null) {
        XadessignerTLSCertNeededEventArgs e = new XadessignerTLSCertNeededEventArgs();
        e.Charset = obj.IP();
        e._Host = host;
        e._CANames = CANames;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTLSCertNeeded, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTLSCertNeeded(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    /// <summary>
    /// Raises OnTLSCertValidate. accept[0] is in/out, so the caller's starting value stands unless
    /// the handler changes Accept, and it is also kept when no handler is attached.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        XadessignerTLSCertValidateEventArgs e = new XadessignerTLSCertValidateEventArgs();
        e.Charset = obj.IP();
        e._ServerHost = serverHost;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTLSCertValidate, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTLSCertValidate(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        accept[0] = e._Accept;
      }
    }
    /// <summary>
    /// Raises OnTLSEstablished with the host, version, cipher suite and connection id; abort[0] is
    /// in/out.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (OnTLSEstablished != null) {
        XadessignerTLSEstablishedEventArgs e = new XadessignerTLSEstablishedEventArgs();
        e.Charset = obj.IP();
        e._Host = host;
        e._Version = version;
        e._Ciphersuite = ciphersuite;
        e._ConnectionId = connectionId;
        e._Abort = abort[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTLSEstablished, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTLSEstablished(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSEstablished event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        abort[0] = e._Abort;
      }
    }
    /// <summary>
    /// Raises OnTLSHandshake; abort[0] is seeded from the caller and written back after the
    /// handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if (OnTLSHandshake != null) {
        XadessignerTLSHandshakeEventArgs e = new XadessignerTLSHandshakeEventArgs();
        e.Charset = obj.IP();
        e._Host = host;
        e._Abort = abort[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTLSHandshake, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTLSHandshake(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSHandshake event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
        abort[0] = e._Abort;
      }
    }
    /// <summary>
    /// Raises OnTLSShutdown with the host only; no values are returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if (OnTLSShutdown != null) {
        XadessignerTLSShutdownEventArgs e = new XadessignerTLSShutdownEventArgs();
        e.Charset = obj.IP();
        e._Host = host;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTLSShutdown, new object[] {this, e});
              while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnTLSShutdown(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSShutdown event handler: " + e2.Message);
          if (OnError != null) {
            XadessignerErrorEventArgs errArgs = new XadessignerErrorEventArgs();
            errArgs._ErrorCode = ex.p();
            errArgs._Description = ex.W();
            OnError(this, errArgs);
          }
          obj.f(ex);
        }
      }
    }
    #endregion
    
    #region Properties

    //
    // Properties
    //

    /// <summary>The certificates that must be rejected as trust anchors.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Category("XAdESSigner")]
    public CertificateList BlockedCertificates {
      // Each read wraps the inner list in a new CertificateList, so two reads give two distinct
      // wrapper objects; a null from the inner object yields null.
      get {
        try {
          sbx220w.QnT inner = obj.iP();
          // Settable collection properties pass false as the second wrapper argument, while the
          // setter-less ones (CRLs, OCSPs, Signatures, Timestamps, TLSServerChain) pass true; the
          // third argument is always 0.
          return inner != null ? new CertificateList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          // Collection properties convert zi to SecureBlackboxException, while scalar, settings
          // and certificate properties use SecureBlackboxXadessignerException.
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // Assigning null passes null to the inner object; otherwise the list's underlying object
          // is cast to QnT, and an InvalidCastException from that cast is not converted.
          obj.QG(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>A collection of certificate revocation lists embedded into the signature by the signer.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
    [Category("XAdESSigner")]
    [Browsable(false)]
    public CRLList CRLs {
      // No setter; each read builds a fresh CRLList wrapper over the inner object's list.
      get {
        try {
          sbx220w.Qnv inner = obj.ik();
          return inner != null ? new CRLList(inner, true, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Provides access to external signing and DC parameters.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [ReadOnly(true)]
    [Description("Provides access to external signing and DC parameters.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto {
      // Returns a new ExternalCrypto wrapper on every read. ReadOnly(true) blocks replacing the
      // object in the property grid, and Content visibility marks its members rather than the
      // reference for serialization.
      get {
        try {
          sbx220w.QOQ inner = obj.iT();
          return inner != null ? new ExternalCrypto(inner) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>
    /// Designer convention: returning false keeps ExternalCrypto out of generated designer code
    /// despite its Content visibility.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto()  {
      return false;
    }

    
    /// <summary>Additional certificates for chain validation.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional certificates for chain validation.")]
    [Category("XAdESSigner")]
    [Browsable(false)]
    public CertificateList KnownCertificates {
      // Same wrapping as BlockedCertificates, but over the inner object's ii list.
      get {
        try {
          sbx220w.QnT inner = obj.ii();
          return inner != null ? new CertificateList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      // A null assignment clears the list by passing null; a non-null value must wrap a QnT.
      set {
        try {
          obj.QO(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }    
    
    /// <summary>Additional CRLs for chain validation.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional CRLs for chain validation.")]
    [Category("XAdESSigner")]
    public CRLList KnownCRLs {
      // Settable CRL list; a null assignment passes null through unchanged.
      get {
        try {
          sbx220w.Qnv inner = obj.iV();
          return inner != null ? new CRLList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.Qw(value != null ? (sbx220w.Qnv) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Additional OCSP responses for chain validation.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional OCSP responses for chain validation.")]
    [Category("XAdESSigner")]
    [Browsable(false)]
    public OCSPResponseList KnownOCSPs {
      // Settable OCSP response list; the setter casts the underlying object to QnH.
      get {
        try {
          sbx220w.QnH inner = obj.iR();
          return inner != null ? new OCSPResponseList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.Qr(value != null ? (sbx220w.QnH) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Provides access to new signature properties.</summary>
    [Browsable(false)]
    [Category("XAdESSigner")]
    [ReadOnly(true)]
    [Description("Provides access to new signature properties.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XAdESSignature NewSignature {
      // Each read wraps the inner Qcn in a new XAdESSignature; the property is hidden from both
      // the grid and designer serialization.
      get {
        try {
          sbx220w.Qcn inner = obj.S();
          return inner != null ? new XAdESSignature(inner) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>
    /// Excluded from designer code, matching its Hidden visibility.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeNewSignature()  {
      return false;
    }

    /// <summary>A collection of OCSP responses embedded into the signature.</summary>
    [Browsable(false)]
    [Category("XAdESSigner")]
    [Description("A collection of OCSP responses embedded into the signature.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public OCSPResponseList OCSPs {
      // No setter; @in is the escaped C# keyword name of the inner getter.
      get {
        try {
          sbx220w.QnH inner = obj.@in();
          return inner != null ? new OCSPResponseList(inner, true, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>The proxy server settings.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The proxy server settings.")]
    [Browsable(true)]
    [Category("XAdESSigner")]
    [ReadOnly(true)]
    public ProxySettings Proxy {
      // Read-only in the grid; each read returns a new ProxySettings wrapper.
      get {
        try {
          sbx220w.Dv inner = obj.im();
          return inner != null ? new ProxySettings(inner) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>
    /// Keeps the proxy settings out of designer-generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy()  {
      return false;
    }

    /// <summary>A list of references to the data to be signed.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("A list of references to the data to be signed.")]
    [Category("XAdESSigner")]
    public XMLReferenceList References {
      // Read through the inner object cast to xn, but written through obj.C directly.
      get {
        try {
          sbx220w.QGc inner = ((sbx220w.xn) obj).d();
          return inner != null ? new XMLReferenceList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.C(value != null ? (sbx220w.QGc) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Provides details of all signatures found in the XML document.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Provides details of all signatures found in the XML document.")]
    [Category("XAdESSigner")]
    public XAdESSignatureList Signatures {
      // Read-only list, rebuilt as a new wrapper on each access.
      get {
        try {
          sbx220w.QcO inner = obj.YY();
          return inner != null ? new XAdESSignatureList(inner, true, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>The certificate to be used for signing.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The certificate to be used for signing.")]
    [Category("XAdESSigner")]
    public Certificate SigningCertificate {
      // The getter wraps the inner Qnc in a new Certificate; the setter passes value.Unwrap(), or
      // null when value is null.
      get {
        try {
          sbx220w.Qnc inner = obj.ig();
          return inner != null ? new Certificate(inner) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Qf(value != null ? value.Unwrap() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>
    /// Serialized only while a certificate is set. The check reads the getter, which builds a
    /// wrapper and can throw SecureBlackboxXadessignerException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate()  {
      return (SigningCertificate != null);
    }

    /// <summary>The signing certificate chain.</summary>
    [Browsable(false)]
    [Category("XAdESSigner")]
    [Description("The signing certificate chain.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList SigningChain {
      // Settable chain; assigning null clears it.
      get {
        try {
          sbx220w.QnT inner = obj.iy();
          return inner != null ? new CertificateList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.QU(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Manages network connection settings.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Manages network connection settings.")]
    [Browsable(true)]
    [Category("XAdESSigner")]
    [ReadOnly(true)]
    public SocketSettings SocketSettings {
      // Read-only socket settings, with a new wrapper on each read.
      get {
        try {
          sbx220w.Db inner = obj.iB();
          return inner != null ? new SocketSettings(inner) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>
    /// Excluded from designer serialization.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings()  {
      return false;
    }

    /// <summary>Contains a collection of timestamps for the processed document.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Contains a collection of timestamps for the processed document.")]
    [Category("XAdESSigner")]
    public TimestampInfoList Timestamps {
      // Read-only timestamp list; sbx220w.@in is an escaped type name.
      get {
        try {
          sbx220w.@in inner = obj.iE();
          return inner != null ? new TimestampInfoList(inner, true, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>The TLS client certificate chain.</summary>
    [Browsable(false)]
    [Category("XAdESSigner")]
    [Description("The TLS client certificate chain.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TLSClientChain {
      // Settable TLS client chain; @is is the escaped name of the inner getter.
      get {
        try {
          sbx220w.QnT inner = obj.@is();
          return inner != null ? new CertificateList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.QK(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>The TLS server's certificate chain.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("XAdESSigner")]
    [Description("The TLS server's certificate chain.")]
    public CertificateList TLSServerChain {
      // Read-only server chain, wrapped with true like the other setter-less lists.
      get {
        try {
          sbx220w.QnT inner = obj.iQ();
          return inner != null ? new CertificateList(inner, true, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Manages TLS layer settings.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [Description("Manages TLS layer settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public TLSSettings TLSSettings {
      // Read-only TLS settings, with a new wrapper on each read.
      get {
        try {
          sbx220w.zQ inner = obj.iC();
          return inner != null ? new TLSSettings(inner) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>
    /// Excluded from designer code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings()  {
      return false;
    }

    /// <summary>A list of trusted certificates for chain validation.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("A list of trusted certificates for chain validation.")]
    [Category("XAdESSigner")]
    [Browsable(false)]
    public CertificateList TrustedCertificates {
      // Settable trusted list; @if is the escaped name of the inner getter.
      get {
        try {
          sbx220w.QnT inner = obj.@if();
          return inner != null ? new CertificateList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.Qn(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Specifies namespaces for the XPath expression.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Specifies namespaces for the XPath expression.")]
    [Category("XAdESSigner")]
    public XMLNamespaceList XPathNamespaces {
      // The getter goes through the xn cast; the setter calls the inner S overload that takes a
      // QGU.
      get {
        try {
          sbx220w.QGU inner = ((sbx220w.xn) obj).S();
          return inner != null ? new XMLNamespaceList(inner, false, 0) : null;
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.S(value != null ? (sbx220w.QGU) value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>Specifies whether component should validate any present signatures when the document is opened.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [DefaultValue(false)]
    [Description("Specifies whether component should validate any present signatures when the document is opened.")]
    public bool AutoValidateSignatures {
      // Boolean forwarded unchanged; the constructor has already set it to false.
      get {
        try {
          return obj.iL();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Qp(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Use this property to pass the external data to component in the byte array form.</summary>
    [Browsable(false)]
    [Category("XAdESSigner")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the external data to component in the byte array form.")]
    public byte[] DataBytes {
      // The setter clones a non-null array before handing it over, so later changes to the
      // caller's array do not reach the component.
      get {
        try {
          return obj.R();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Iw((value != null) ? (byte[]) value.Clone() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>A file containing the external data covered by a detached signature.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [DefaultValue("")]
    [Description("A file containing the external data covered by a detached signature.")]
    public string DataFile {
      // String forwarded unchanged, null included.
      get {
        try {
          return obj.n();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Ih(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Standalone data covered by the signature.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XAdESSigner")]
    [DefaultValue(null)]
    [Description("Standalone data covered by the signature.")]
    public System.IO.Stream DataStream {
      // The stream reference is forwarded in both directions; this wrapper neither opens nor
      // closes it.
      get {
        try {
          return obj.E();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Is(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Specifies the external data type.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [DefaultValue(XadessignerDataTypes.cxdtXML)]
    [Description("Specifies the external data type.")]
    public XadessignerDataTypes DataType {
      // The getter casts the inner integer to XadessignerDataTypes, which succeeds even for a
      // value with no named member; the setter sends the enum's integer value.
      get {
        try {
          return (XadessignerDataTypes) ((sbx220w.Qcw) obj).H();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Ie((int) value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Specifies a detached data resource URI.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [DefaultValue("")]
    [Description("Specifies a detached data resource URI.")]
    public string DataURI {
      // Getter and setter use YO and the IP overload taking a string; the no-argument IP that the
      // Fire methods use for Charset is a separate overload.
      get {
        try {
          return obj.YO();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.IP(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Specifies XML encoding.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [DefaultValue("")]
    [Description("Specifies XML encoding.")]
    public string Encoding {
      // Read through the xn cast and written through obj.R(string).
      get {
        try {
          return ((sbx220w.xn) obj).E();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.R(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Reserved.</summary>
    [Description("Reserved.")]
    [DefaultValue(false)]
    [Category("XAdESSigner")]
    [Browsable(true)]
    public bool FIPSMode {
      // Read through the zp cast; the constructor sets it to false.
      get {
        try {
          return ((sbx220w.zp) obj).d();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.d(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Makes the component tolerant to chain validation errors.</summary>
    [Description("Makes the component tolerant to chain validation errors.")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Category("XAdESSigner")]
    public bool IgnoreChainValidationErrors {
      // Boolean forwarded unchanged; the constructor starts it at false.
      get {
        try {
          return obj.iO();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.QT(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Use this property to pass the input to component in the byte array form.</summary>
    [Browsable(false)]
    [Category("XAdESSigner")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the input to component in the byte array form.")]
    public byte[] InputBytes {
      // Read through the xr cast; a non-null assigned array is cloned before it is handed over.
      get {
        try {
          return ((sbx220w.xr) obj).O();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.x((value != null) ? (byte[]) value.Clone() : null);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>The XML document to sign.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [DefaultValue("")]
    [Description("The XML document to sign.")]
    public string InputFile {
      // Path string forwarded unchanged; the constructor starts it as an empty string.
      get {
        try {
          return ((sbx220w.xr) obj).C();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.b(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>A stream containing the document to sign.</summary>
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XAdESSigner")]
    [Browsable(false)]
    [Description("A stream containing the document to sign.")]
    public System.IO.Stream InputStream {
      // The stream reference is forwarded through the xr cast and obj.i; this wrapper does not
      // manage its lifetime.
      get {
        try {
          return ((sbx220w.xr) obj).Q();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.i(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Switches the component to the offline mode.</summary>
    [Category("XAdESSigner")]
    [Browsable(true)]
    [Description("Switches the component to the offline mode.")]
    [DefaultValue(false)]
    public bool OfflineMode {
      // Boolean forwarded unchanged; the constructor default is false.
      get {
        try {
          return obj.iw();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Qc(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Use this property to read the output the component object has produced.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    [Browsable(false)]
    [Category("XAdESSigner")]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      // No setter; the value comes from the inner object through the xr cast.
      get {
        try {
          return ((sbx220w.xr) obj).E();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Specifies the file where the signed document will be saved.</summary>
    [DefaultValue("")]
    [Category("XAdESSigner")]
    [Browsable(true)]
    [Description("Specifies the file where the signed document will be saved.")]
    public string OutputFile {
      // Getter through the xr cast, setter through obj.Qy; it starts as an empty string.
      get {
        try {
          return ((sbx220w.xr) obj).a();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Qy(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>The stream where the signed document is saved.</summary>
    [DefaultValue(null)]
    [Category("XAdESSigner")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The stream where the signed document is saved.")]
    public System.IO.Stream OutputStream {
      // The stream reference is forwarded in both directions; this wrapper does not open or close
      // it.
      get {
        try {
          return ((sbx220w.xr) obj).x();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.QQ(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
    [Browsable(true)]
    [Category("XAdESSigner")]
    [DefaultValue("")]
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    public string Profile {
      // Profile name forwarded unchanged; it starts as an empty string.
      get {
        try {
          return obj.ij();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.QH(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>Specifies the kind(s) of revocation check to perform.</summary>
    [Category("XAdESSigner")]
    [Browsable(true)]
    [DefaultValue(XadessignerRevocationChecks.crcAuto)]
    [Description("Specifies the kind(s) of revocation check to perform.")]
    public XadessignerRevocationChecks RevocationCheck {
      // Enum cast in both directions with no range check; the constructor starts the inner value
      // at 1.
      get {
        try {
          return (XadessignerRevocationChecks) obj.iD();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.QJ((int) value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>The address of the timestamping server.</summary>
    [DefaultValue("")]
    [Category("XAdESSigner")]
    [Browsable(true)]
    [Description("The address of the timestamping server.")]
    public string TimestampServer {
      // Server address forwarded as a string; it starts empty.
      get {
        try {
          return obj.ix();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Qa(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    /// <summary>The time point at which signature validity is to be established.</summary>
    [Category("XAdESSigner")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("The time point at which signature validity is to be established.")]
    public string ValidationMoment {
      // Kept as a string in both directions; this wrapper does not parse it.
      get {
        try {
          return obj.ia();
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
      set {
        try {
          obj.Qv(value);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxXadessignerException(e);
        }
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>Creates an <b>XML Reference</b> for external data.</summary>
    public int AddDataReference(string dataURI, byte[] data) {
    // Every method here starts the same way. If the key step has not run yet, it calls f.L with
    // the type and the current rtk, which may be null, then sets rtk_pass so later calls skip it.
    // The integer result from the inner object is returned unchanged.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      // Only zi is converted to SecureBlackboxXadessignerException; any other exception type
      // passes through unchanged.
      try {
        return obj.C(dataURI, data);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Adds a reference to an XML element embedded into the XML document.</summary>
    public int AddReference(string targetXmlElement, string customId, bool autoGenerateId) {
    // Passes the target element, custom id and auto-id flag to the inner V call and returns its
    // integer result.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        return obj.V(targetXmlElement, customId, autoGenerateId);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Adds timestamp validation data to the signature.</summary>
    public void AddTimestampValidationData(int sigIndex) {
    // sigIndex is not range-checked in this wrapper; any bounds check is left to the inner object.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.b(sigIndex);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Adds references to validation data to the signature.</summary>
    public void AddValidationDataRefs(int sigIndex) {
    // Same pattern, with sigIndex passed unchanged to the inner J call.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.J(sigIndex);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Adds validation data values to the signature.</summary>
    public void AddValidationDataValues(int sigIndex) {
    // Calls the inner x overload that takes an int; the x overload taking a byte array backs the
    // InputBytes setter.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.x(sigIndex);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Closes the input XML document with or without saving it.</summary>
    public void Close(bool saveChanges) {
    // saveChanges is forwarded to the inner S overload that takes a bool.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.S(saveChanges);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    public string Config(string configurationString) {
      // Runs the same one-time key step as the other methods before it looks at the string.
      if (!rtk_pass) {
        sbx220w.f.L(782, typeof(Xadessigner), rtk);
        rtk_pass = true;
      }
      // The exact, case-sensitive string "NodeID" is answered by r.A() without reaching the inner
      // object. That call sits outside the try, so an exception from it is not converted. Any
      // other string, including null, goes to the inner object.
      if (configurationString == "NodeID") { return sbx220w.r.A(); }
      try {
        // Forwarded through the zp cast; the result string is returned unchanged.
        return ((sbx220w.zp) obj).S(configurationString);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Executes one of the advanced configuration options.</summary>
    public string DoAction(string actionID, string actionParams) {
    // Both strings are forwarded to kA, and its result string is returned unchanged.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        return obj.kA(actionID, actionParams);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Extracts signature data from the asynchronous or external signer output.</summary>
    public string ExtractAsyncData(string asyncReply) {
    // asyncReply goes to the inner H overload taking a string; the H overload taking two ints
    // backs Upgrade.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        return obj.H(asyncReply);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Returns a part of the document as a string corresponding to the inner XML of the specified node.</summary>
    public string GetInnerXML(string XPath) {
    // XPath is passed unchanged to IA, with no check of the expression here.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        return obj.IA(XPath);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Returns a part or a whole of the document as a string corresponding to the outer XML of the specified node.</summary>
    public string GetOuterXML(string XPath) {
    // Works like GetInnerXML, but through IG.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        return obj.IG(XPath);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Returns the textual content of a specified node and its children.</summary>
    public string GetTextContent(string XPath) {
    // XPath is forwarded to Im, and the result string is returned as is.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        return obj.Im(XPath);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Opens the input XML document for processing.</summary>
    public void Open() {
    // Calls the inner a() with no arguments; the a overload taking a string backs SignAsyncEnd.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.a();
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Revalidates the signature in the XML document.</summary>
    public void Revalidate(int index, bool detached) {
    // index and detached are forwarded to the inner O overload taking an int and a bool.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.O(index, detached);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Sets the inner XML of the specified element to the given value.</summary>
    public void SetInnerXML(string XPath, string value) {
    // Forwards XPath and value to the inner Q call.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.Q(XPath, value);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Sets the text contents of node to the given value, which does not need to be XML-encoded.</summary>
    public void SetTextContent(string XPath, string value) {
    // Forwards XPath and value to the inner p call.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.p(XPath, value);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Signs an input XML document with a supplied signing certificate.</summary>
    public void Sign() {
    // Takes no arguments, so everything the inner U() call uses must already be set on the inner
    // object through the properties.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.U();
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Initiates asynchronous signing.</summary>
    public string SignAsyncBegin() {
    // Returns the string from the inner Y() unchanged.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        return obj.Y();
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Completes the asynchronous signature generation.</summary>
    public void SignAsyncEnd(string asyncReply) {
    // asyncReply is forwarded to the inner a(string).
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.a(asyncReply);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Creates a new signature using the supplied signing certificate.</summary>
    public void SignExternal() {
    // Takes no arguments, like Sign, and forwards to the inner g().
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.g();
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Timestamps the signature.</summary>
    public void Timestamp(int sigIndex, int timestampType) {
    // sigIndex and timestampType are raw integers; no enum conversion or range check happens here.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.S(sigIndex, timestampType);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }

    /// <summary>Upgrades the signature to the given signature form.</summary>
    public void Upgrade(int sigIndex, int toForm) {
    // toForm is a raw integer passed to the inner H overload that takes two ints.
    if (!rtk_pass) {
      sbx220w.f.L(782, typeof(Xadessigner), rtk);
      rtk_pass = true;
    }        
      try {
        obj.H(sigIndex, toForm);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxXadessignerException(e);
      }
    }
    #endregion

    #region Delegates

    /// <summary>
    /// Nested handler types for the events above. Each takes the sender, which the Fire methods
    /// pass as this component, and the matching args type.
    /// </summary>
    public delegate void OnChainElementDownloadHandler(object sender, XadessignerChainElementDownloadEventArgs e);
    public delegate void OnChainElementNeededHandler(object sender, XadessignerChainElementNeededEventArgs e);
    public delegate void OnChainElementStoreHandler(object sender, XadessignerChainElementStoreEventArgs e);
    public delegate void OnChainValidatedHandler(object sender, XadessignerChainValidatedEventArgs e);
    public delegate void OnChainValidationProgressHandler(object sender, XadessignerChainValidationProgressEventArgs e);
    public delegate void OnDocumentLoadedHandler(object sender, XadessignerDocumentLoadedEventArgs e);
    public delegate void OnErrorHandler(object sender, XadessignerErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, XadessignerExternalSignEventArgs e);
    public delegate void OnFormatElementHandler(object sender, XadessignerFormatElementEventArgs e);
    public delegate void OnFormatTextHandler(object sender, XadessignerFormatTextEventArgs e);
    public delegate void OnNotificationHandler(object sender, XadessignerNotificationEventArgs e);
    public delegate void OnReferenceValidatedHandler(object sender, XadessignerReferenceValidatedEventArgs e);
    public delegate void OnResolveReferenceHandler(object sender, XadessignerResolveReferenceEventArgs e);
    public delegate void OnSignatureFoundHandler(object sender, XadessignerSignatureFoundEventArgs e);
    public delegate void OnSignatureValidatedHandler(object sender, XadessignerSignatureValidatedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, XadessignerSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertNeededHandler(object sender, XadessignerTLSCertNeededEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, XadessignerTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, XadessignerTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, XadessignerTLSHandshakeEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, XadessignerTLSShutdownEventArgs e);
    public delegate void OnTimestampFoundHandler(object sender, XadessignerTimestampFoundEventArgs e);
    public delegate void OnTimestampRequestHandler(object sender, XadessignerTimestampRequestEventArgs e);
    public delegate void OnTimestampValidatedHandler(object sender, XadessignerTimestampValidatedEventArgs e);

    #endregion
  } // class Xadessigner
  
} // namespace nsoftware.SecureBlackbox
