/*
 * Wraps an inner engine object, obj, as a designer-friendly component for decrypting and verifying
 * PGP data. Each property and method forwards to obj and turns its sbx220w.zi exceptions into
 * public exception types. The constructor creates obj, seeds seven of its settings with empty or
 * false values, and then takes one of four license paths that set rtk, lob and rtk_pass. The
 * public methods repeat a one-time license call while rtk_pass is still false. The Fire methods
 * fill an args object, run the subscribed handlers directly or on the InvokeThrough control's
 * thread, copy answers back into single-element arrays, and send handler exceptions to the Error
 * event and to obj.
 */
using System;
using System.IO;
using System.ComponentModel;

using System.Windows;
namespace nsoftware.SecureBlackbox {
  /// <summary>The SecureBlackbox Pgpreader class.</summary>
  [LicenseProvider(typeof(nsoftware.SecureBlackbox.PgpreaderExtraValues))]
  [DefaultEvent("OnSigned")]
  public class Pgpreader : System.ComponentModel.Component
   , IDisposable
   , sbx220w.Ef
   , sbx220w.za
 {
    /// <summary>
    /// Static lock token passed to both LicenseManager.LockContext and
    /// LicenseManager.UnlockContext; unlocking has to use the same object that locked, so it is
    /// shared by every instance rather than created per call.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
    /// <summary>
    /// Engine object created once in the constructor, with this as its sbx220w.za target and
    /// syncObj; every property, public method and Fire method goes through it.
    /// </summary>
    private sbx220w.EU obj = null;
    /// <summary>
    /// Lock object held by the Fire methods while a handler runs on the invoker's thread; the same
    /// instance is also handed to obj when obj is created.
    /// </summary>
    private System.Object syncObj = null;
    /// <summary>
    /// Runtime license key. It is null until set by the constructor, the RuntimeLicense setter, or
    /// the RuntimeLicense getter when sbx220w.f.S returns a value.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// License returned by LicenseManager.Validate on the constructor's last path; MyDispose
    /// disposes it and clears it.
    /// </summary>
    private License lob = null;
    /// <summary>
    /// Static value that GetHttpContext returns when it is not null.
    /// </summary>
    private static Object httpCtx = null;
    /// <summary>
    /// Chains with no container and a null key, so the constructor skips the explicit-key path and
    /// uses one of the other three.
    /// </summary>
    public Pgpreader() : this((IContainer)null, (string)null) {}

    public Pgpreader(string rtk) : this((IContainer)null, rtk) { }

    public Pgpreader(IContainer container) : this(container, (string)null) { }

    /// <summary>
    /// Set to true when a constructor path has dealt with the license. If it is still false,
    /// Config, DecryptAndVerify, DoAction and VerifyDetached call sbx220w.f.L with the current rtk
    /// and then set it. Example: a desktop instance built without a key leaves it false, so the
    /// first DecryptAndVerify makes that call once, using whatever RuntimeLicense has put in rtk by
    /// then.
    /// </summary>
    private bool rtk_pass = false;
    public Pgpreader(IContainer container, string rtk) {
      // Adding to the container lets the container dispose this component along with its other
      // components.
      if (container != null) container.Add(this);

      sbx220w.c.L();
      try {
        syncObj = new System.Object();
        // The engine gets this component, cast to sbx220w.za, and the shared lock object at
        // creation.
        obj = new sbx220w.EU((sbx220w.za)(this), syncObj);
        // These seven calls are the same ones made by the DataFile, FIPSMode, InputFile,
        // KeyPassphrase, OutputFile, Passphrase and Profile setters, so those settings start as
        // empty strings or false. The string and bool overloads of d change different settings. A
        // zi thrown by any call skips the remaining calls, and the constructor goes on to the
        // license paths.
        obj.C("");
        obj.d(default(bool));
        obj.d("");
        obj.t("");
        obj.Z("");
        obj.Q("");
        obj.O("");
      }
      catch (sbx220w.zi e) { }

      // The four license paths are tried in order and only the first that matches runs.
      if (sbx220w.Qyy.H()) {
        // On this path no key is stored and LicenseManager is not called; rtk_pass is set so that
        // later methods skip their one-time f.L call.
        rtk_pass = true;
      } else if (rtk != null) {
        // An explicit key is stored and passed to f.L and c.A. Only null is tested here, so an
        // empty string also takes this path, although the RuntimeLicense getter later treats an
        // empty rtk as missing and queries f.S.
        this.rtk = rtk;
        sbx220w.f.L(517, typeof(nsoftware.SecureBlackbox.Pgpreader), rtk);
        rtk_pass = true;

        sbx220w.c.A(rtk);
      } else if (Pgpreader.GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type object serialises this swap of the process-wide
        // CurrentContext with any other code that locks the same type object.
        lock(typeof(LicenseManager)) {
          LicenseContext prevContext = LicenseManager.CurrentContext;
          try {
            // CurrentContext is replaced with an sbx220w.O only for the Validate call, and
            // LockContext stops other code from changing it until it is unlocked. The License
            // returned on this path is not kept in lob, so MyDispose has nothing to release for
            // it.
            LicenseManager.CurrentContext = new sbx220w.O();
            LicenseManager.LockContext(licenseManagerLock);
            // Validate throws a LicenseException when it finds no valid license; on this path the
            // catch below absorbs it and construction completes.
            LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Pgpreader), this);
          }
          catch (Exception ex) {
          }
          finally {
            // The finally block unlocks with the same token and then restores the earlier context,
            // so the process-wide context is not left replaced or locked even when Validate
            // throws.
            LicenseManager.UnlockContext(licenseManagerLock);
            // Reset the CurrentContext back to its previous context.
            LicenseManager.CurrentContext = prevContext;
          }
        }
      }
      else {
        // Default path, used at design time and outside the HTTP case: a LicenseException from
        // Validate leaves the constructor uncaught. The returned License is kept so that MyDispose
        // can dispose it.
        lob = LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Pgpreader), this);
      }
    }

    
    /// <summary>
    /// Releases the license object first and then obj. lob is set to null, so a second call does
    /// not dispose the same License again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) ((IDisposable)obj).Dispose();
    }

    [DefaultValue("")]
    [System.ComponentModel.Category("PGPReader")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    public string RuntimeLicense {
      // A non-empty cached key is returned at once, without calling f.S or c.A again.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int ec = 0;
          // When no key is cached, f.S is asked for one; the error code it writes to ec is not
          // examined. Any exception leaves rtk as it was, null or empty.
          rtk = sbx220w.f.S(517, typeof(nsoftware.SecureBlackbox.Pgpreader), ref ec);
        }
        catch (System.Exception ex) {
        }

        // Only a non-empty result is passed on to c.A.
        if (!string.IsNullOrEmpty(rtk)) {
          sbx220w.c.A(rtk);
        }

        // The getter never returns null. Example: with rtk null and f.S returning nothing, the
        // caller receives an empty string.
        return rtk == null ? "" : rtk;
      }
      // Three cases. "-" clears rtk and passes an empty string to c.A, so the next get queries f.S
      // again. A non-empty value replaces rtk and is passed to c.A. Null or an empty string is
      // ignored and the current key stays.
      set {
        if (value == "-") {
          rtk = null;
          sbx220w.c.A("");
        }
        else if (value != null && value.Length > 0) {
          rtk = value;
          sbx220w.c.A(rtk);
        }
      }
    }
    /// <summary>
    /// MyDispose runs whatever the value of disposing, so it also runs on the finalizer path. The
    /// finally block makes sure base.Dispose runs even if disposing lob or obj throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }
    #region AboutExplorer
    /// <summary>
    /// The getter returns a fixed string and the setter discards its value, so editing it in the
    /// property grid changes nothing. The Editor attribute opens AboutPgpreaderTypeEditor from the
    /// grid.
    /// </summary>
    [Editor(typeof(AboutPgpreaderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.example")]
    public string About {
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set { }
    }
    #endregion AboutExplorer
    #region Events
    
    static Object GetHttpContextBase() {
      return null; //dummy
    }
    
    /// <summary>
    /// Returns the static httpCtx when it is set and GetHttpContextBase otherwise. Any exception
    /// gives null, which makes the constructor skip its third license path.
    /// </summary>
    static Object GetHttpContext() {
      try {
        return Pgpreader.httpCtx != null ? Pgpreader.httpCtx : Pgpreader.GetHttpContextBase();
      } catch {
        return null;
      }
    }
    /// <summary>Allows to work with underlying SBB component.</summary>
    [Description("Allows to work with underlying SBB component.")] public event OnSupercoreInterceptHandler OnSupercoreIntercept { add { onSupercoreIntercept = (OnSupercoreInterceptHandler)System.Delegate.Combine(onSupercoreIntercept, value);} remove { onSupercoreIntercept = (OnSupercoreInterceptHandler)System.Delegate.Remove(onSupercoreIntercept, value);} }
    /// <summary>
    /// Backing delegate for the event. Each Fire method tests its field for null and returns before
    /// doing any work when nothing is subscribed.
    /// </summary>
    OnSupercoreInterceptHandler onSupercoreIntercept;
    /// <summary>Reports early information on encryption parameters.</summary>
    [Description("Reports early information on encryption parameters.")] public event OnEncryptionInfoHandler OnEncryptionInfo { add { onEncryptionInfo = (OnEncryptionInfoHandler)System.Delegate.Combine(onEncryptionInfo, value);} remove { onEncryptionInfo = (OnEncryptionInfoHandler)System.Delegate.Remove(onEncryptionInfo, value);} }
    OnEncryptionInfoHandler onEncryptionInfo;
    /// <summary>Information about errors during PGP decryption/verification.</summary>
    [Description("Information about errors during PGP decryption/verification.")] public event OnErrorHandler OnError { add { onError = (OnErrorHandler)System.Delegate.Combine(onError, value);} remove { onError = (OnErrorHandler)System.Delegate.Remove(onError, value);} }
    /// <summary>
    /// Besides FireError, every other Fire method's catch block reads this field to report a
    /// failing handler.
    /// </summary>
    OnErrorHandler onError;
    /// <summary>Handles remote or external decryption.</summary>
    [Description("Handles remote or external decryption.")] public event OnExternalDecryptHandler OnExternalDecrypt { add { onExternalDecrypt = (OnExternalDecryptHandler)System.Delegate.Combine(onExternalDecrypt, value);} remove { onExternalDecrypt = (OnExternalDecryptHandler)System.Delegate.Remove(onExternalDecrypt, value);} }
    OnExternalDecryptHandler onExternalDecrypt;
    /// <summary>Reports the ending of file extraction process.</summary>
    [Description("Reports the ending of file extraction process.")] public event OnFileExtractionFinishHandler OnFileExtractionFinish { add { onFileExtractionFinish = (OnFileExtractionFinishHandler)System.Delegate.Combine(onFileExtractionFinish, value);} remove { onFileExtractionFinish = (OnFileExtractionFinishHandler)System.Delegate.Remove(onFileExtractionFinish, value);} }
    OnFileExtractionFinishHandler onFileExtractionFinish;
    /// <summary>Reports the beginning of file extraction process.</summary>
    [Description("Reports the beginning of file extraction process.")] public event OnFileExtractionStartHandler OnFileExtractionStart { add { onFileExtractionStart = (OnFileExtractionStartHandler)System.Delegate.Combine(onFileExtractionStart, value);} remove { onFileExtractionStart = (OnFileExtractionStartHandler)System.Delegate.Remove(onFileExtractionStart, value);} }
    OnFileExtractionStartHandler onFileExtractionStart;
    /// <summary>Requests a key protection password from the application.</summary>
    [Description("Requests a key protection password from the application.")] public event OnKeyPassphraseNeededHandler OnKeyPassphraseNeeded { add { onKeyPassphraseNeeded = (OnKeyPassphraseNeededHandler)System.Delegate.Combine(onKeyPassphraseNeeded, value);} remove { onKeyPassphraseNeeded = (OnKeyPassphraseNeededHandler)System.Delegate.Remove(onKeyPassphraseNeeded, value);} }
    OnKeyPassphraseNeededHandler onKeyPassphraseNeeded;
    /// <summary>Fires if the PGP message is recognized to contain multiple files.</summary>
    [Description("Fires if the PGP message is recognized to contain multiple files.")] public event OnMultipleFilesFoundHandler OnMultipleFilesFound { add { onMultipleFilesFound = (OnMultipleFilesFoundHandler)System.Delegate.Combine(onMultipleFilesFound, value);} remove { onMultipleFilesFound = (OnMultipleFilesFoundHandler)System.Delegate.Remove(onMultipleFilesFound, value);} }
    OnMultipleFilesFoundHandler onMultipleFilesFound;
    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [Description("This event notifies the application about an underlying control flow event.")] public event OnNotificationHandler OnNotification { add { onNotification = (OnNotificationHandler)System.Delegate.Combine(onNotification, value);} remove { onNotification = (OnNotificationHandler)System.Delegate.Remove(onNotification, value);} }
    OnNotificationHandler onNotification;
    /// <summary>Requests a data protection password from the application.</summary>
    [Description("Requests a data protection password from the application.")] public event OnPassphraseNeededHandler OnPassphraseNeeded { add { onPassphraseNeeded = (OnPassphraseNeededHandler)System.Delegate.Combine(onPassphraseNeeded, value);} remove { onPassphraseNeeded = (OnPassphraseNeededHandler)System.Delegate.Remove(onPassphraseNeeded, value);} }
    OnPassphraseNeededHandler onPassphraseNeeded;
    /// <summary>Reports the progress of the decryption operation.</summary>
    [Description("Reports the progress of the decryption operation.")] public event OnProgressHandler OnProgress { add { onProgress = (OnProgressHandler)System.Delegate.Combine(onProgress, value);} remove { onProgress = (OnProgressHandler)System.Delegate.Remove(onProgress, value);} }
    OnProgressHandler onProgress;
    /// <summary>Notifies the application about a signed message.</summary>
    [Description("Notifies the application about a signed message.")] public event OnSignedHandler OnSigned { add { onSigned = (OnSignedHandler)System.Delegate.Combine(onSigned, value);} remove { onSigned = (OnSignedHandler)System.Delegate.Remove(onSigned, value);} }
    OnSignedHandler onSigned;


    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public System.Windows.Forms.Control InvokeThrough {
      // Setting null sends the Fire methods back to calling handlers directly on the thread that
      // raised the event.
      get { return this.invoker; }
      set { invoker = value as System.Windows.Forms.Control; }
    }
    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public System.Object SyncRoot {
      // Both accessors go through obj, the setter through its sbx220w.zp view. The setter does not
      // assign the syncObj field, so the Fire methods keep locking the object created in the
      // constructor.
      get { return obj.O(); }
      set { ((sbx220w.zp)(obj)).a(value); }
    }

    /// <summary>
    /// Control used to marshal handler calls; null means handlers run synchronously on the calling
    /// thread.
    /// </summary>
    private System.Windows.Forms.Control invoker;

    /// <summary>
    /// Shows the pattern every Fire method below repeats: return when no handler is attached, fill
    /// a new args object, raise the event, and if a handler throws, wrap the exception, report it
    /// through onError and pass it to obj.f. This event hands opId, id and the object through
    /// unchanged and reads nothing back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, System.Object sbbObj) {
      if (onSupercoreIntercept == null) return;

      PgpreaderSupercoreInterceptEventArgs e = new PgpreaderSupercoreInterceptEventArgs();
      // Charset is copied from obj before handlers see the arguments; the sbx220w.U behind the
      // args object stores it.
      e.Charset = obj.IP();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      
      try {
        // Marshalling happens only when a control is set and reports that the current thread is
        // not its own; otherwise the handler runs inline.
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              // BeginInvoke queues the handler on the control's thread. This thread then keeps
              // calling zz.H with syncObj and 10 until IsCompleted, so the method returns only
              // after the handler has finished, as in the direct branch.
              IAsyncResult ares = invoker.BeginInvoke(onSupercoreIntercept, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onSupercoreIntercept(this, e);
        }
      } catch(Exception ee) {
        // Any handler exception is wrapped with code -1 and a message that names the event and
        // includes the handler's message.
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ee.Message);
        
        // The Error event is raised directly on the current thread, not through the invoker, with
        // its code and description taken from f.p() and f.W(). This call is outside the try, so an
        // exception from an Error handler leaves the method before obj.f runs.
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        // obj.f receives the wrapped exception only after Error handlers have run. The explicit
        // return matters in the methods that copy results back, because it skips that copy.
        obj.f(f);return;
      }
    }
    
    /// <summary>
    /// One-way notification: key IDs and the two flags are passed as given, and nothing is copied
    /// back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEncryptionInfo(string keyIDs, bool integrityProtected, bool passphraseUsed) {
      if (onEncryptionInfo == null) return;

      PgpreaderEncryptionInfoEventArgs e = new PgpreaderEncryptionInfoEventArgs();
      e.Charset = obj.IP();
      e._KeyIDs = keyIDs;
      e._IntegrityProtected = integrityProtected;
      e._PassphraseUsed = passphraseUsed;
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onEncryptionInfo, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onEncryptionInfo(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the EncryptionInfo event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
    }
    
    /// <summary>
    /// Unlike the other Fire methods, the catch block here does not raise Error again, so an
    /// exception from an Error handler goes only to obj.f and cannot re-enter this method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (onError == null) return;

      PgpreaderErrorEventArgs e = new PgpreaderErrorEventArgs();
      e.Charset = obj.IP();
      e._ErrorCode = errorCode;
      e._Description = description;
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onError, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onError(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the Error event handler: " + ee.Message);
        
        obj.f(f);return;
      }
    }
    
    /// <summary>
    /// data is a one-element in/out array: data[0] seeds _Data, and _Data is written back when the
    /// handler returns normally. Example: data[0] is "" and the handler sets _Data to "abc", so
    /// data[0] becomes "abc"; if the handler throws, data[0] stays "".
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
      if (onExternalDecrypt == null) return;

      PgpreaderExternalDecryptEventArgs e = new PgpreaderExternalDecryptEventArgs();
      e.Charset = obj.IP();
      e._OperationId = operationId;
      e._Algorithm = algorithm;
      e._Pars = pars;
      e._EncryptedData = encryptedData;
      // When a handler is attached, data needs at least one element; without a handler the array
      // is never read.
      e._Data = data[0];
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onExternalDecrypt, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onExternalDecrypt(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
      // Runs only on normal completion, because the catch block returns first.
      data[0] = e._Data;
    }
    
    /// <summary>
    /// One-way notification carrying the file name and timestamp strings as given.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFileExtractionFinish(string filename, string timestamp) {
      if (onFileExtractionFinish == null) return;

      PgpreaderFileExtractionFinishEventArgs e = new PgpreaderFileExtractionFinishEventArgs();
      e.Charset = obj.IP();
      e._Filename = filename;
      e._Timestamp = timestamp;
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onFileExtractionFinish, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onFileExtractionFinish(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the FileExtractionFinish event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
    }
    
    /// <summary>
    /// skip[0] seeds _Skip and receives the handler's value after it returns normally; a throwing
    /// handler leaves skip[0] unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFileExtractionStart(string filename, string timestamp, bool[] skip) {
      if (onFileExtractionStart == null) return;

      PgpreaderFileExtractionStartEventArgs e = new PgpreaderFileExtractionStartEventArgs();
      e.Charset = obj.IP();
      e._Filename = filename;
      e._Timestamp = timestamp;
      e._Skip = skip[0];
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onFileExtractionStart, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onFileExtractionStart(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
      skip[0] = e._Skip;
    }
    
    /// <summary>
    /// Two in/out arrays, passphrase and skip, are seeded from element 0, and both are written back
    /// together only when the handler completes. Both must hold at least one element whenever a
    /// handler is attached.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireKeyPassphraseNeeded(string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip) {
      if (onKeyPassphraseNeeded == null) return;

      PgpreaderKeyPassphraseNeededEventArgs e = new PgpreaderKeyPassphraseNeededEventArgs();
      e.Charset = obj.IP();
      e._KeyID = keyID;
      e._UserID = userID;
      e._MainKey = mainKey;
      e._Passphrase = passphrase[0];
      e._Skip = skip[0];
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onKeyPassphraseNeeded, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onKeyPassphraseNeeded(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the KeyPassphraseNeeded event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
      // The passphrase and skip answers are copied back in this order, after any marshalled call
      // has finished.
      passphrase[0] = e._Passphrase;
      skip[0] = e._Skip;
    }
    
    /// <summary>
    /// proceed[0] starts as the engine's value and is replaced by the handler's _Proceed. Example:
    /// proceed[0] is true and the handler sets _Proceed to false, so the caller sees false after
    /// the call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMultipleFilesFound(string tarFilename, bool[] proceed) {
      if (onMultipleFilesFound == null) return;

      PgpreaderMultipleFilesFoundEventArgs e = new PgpreaderMultipleFilesFoundEventArgs();
      e.Charset = obj.IP();
      e._TarFilename = tarFilename;
      e._Proceed = proceed[0];
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onMultipleFilesFound, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onMultipleFilesFound(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the MultipleFilesFound event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
      proceed[0] = e._Proceed;
    }
    
    /// <summary>
    /// One-way notification passing the event ID and parameter strings unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (onNotification == null) return;

      PgpreaderNotificationEventArgs e = new PgpreaderNotificationEventArgs();
      e.Charset = obj.IP();
      e._EventID = eventID;
      e._EventParam = eventParam;
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onNotification, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onNotification(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the Notification event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
    }
    
    /// <summary>
    /// Same in/out handling as FireKeyPassphraseNeeded, without key details: passphrase[0] and
    /// skip[0] go in, and the handler's values come back on success.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePassphraseNeeded(string[] passphrase, bool[] skip) {
      if (onPassphraseNeeded == null) return;

      PgpreaderPassphraseNeededEventArgs e = new PgpreaderPassphraseNeededEventArgs();
      e.Charset = obj.IP();
      e._Passphrase = passphrase[0];
      e._Skip = skip[0];
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onPassphraseNeeded, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onPassphraseNeeded(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the PassphraseNeeded event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
      passphrase[0] = e._Passphrase;
      skip[0] = e._Skip;
    }
    
    /// <summary>
    /// current and total are copied as given, with no arithmetic here, so a total of 0 passes
    /// through. cancel[0] is in/out. Example: current 500, total 1000, and the handler sets _Cancel
    /// to true, so cancel[0] is true when the method returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long current, long total, bool[] cancel) {
      if (onProgress == null) return;

      PgpreaderProgressEventArgs e = new PgpreaderProgressEventArgs();
      e.Charset = obj.IP();
      e._Current = current;
      e._Total = total;
      e._Cancel = cancel[0];
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onProgress, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onProgress(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the Progress event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
      cancel[0] = e._Cancel;
    }
    
    /// <summary>
    /// One-way notification with the key ID string and the integer signature type.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSigned(string keyIDs, int signatureType) {
      if (onSigned == null) return;

      PgpreaderSignedEventArgs e = new PgpreaderSignedEventArgs();
      e.Charset = obj.IP();
      e._KeyIDs = keyIDs;
      e._SignatureType = signatureType;
      
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj)
            {
              IAsyncResult ares = invoker.BeginInvoke(onSigned, new object[]{this,e} );
              while (!ares.IsCompleted)
                sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ares);
            }
        } else {
          onSigned(this, e);
        }
      } catch(Exception ee) {
        sbx220w.zi f= new sbx220w.zi(ee, -1, "An unhandled error occurred in the Signed event handler: " + ee.Message);
        
        if (onError != null) {
          PgpreaderErrorEventArgs e2 = new PgpreaderErrorEventArgs();
          e2._ErrorCode = f.p();
          e2._Description = f.W();

          onError(this, e2);
        }
        obj.f(f);return;
      }
    }
    #endregion Events
    #region Properties
    /// <summary>
    /// A collection of keys to be used for decryption.
    
    /// </summary>    
    [Description("A collection of keys to be used for decryption.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Category("PGPReader")]
    [Browsable(false)]
    public PGPKeyList DecryptingKeys { 
      // Each read wraps obj.V() in a new PGPKeyList, so two reads give two wrapper objects; null
      // from obj gives null. Errors become SecureBlackboxException, like Signatures and
      // VerifyingKeys, while most other members use SecureBlackboxPgpreaderException.
      get { 
        try {
          sbx220w.mD retVal = obj.V();
          return (retVal == null) ? null : new PGPKeyList(retVal, false, 0);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxException(ee);
        }

      }
      // null is passed as null. Otherwise the list's underlying object is cast to sbx220w.mD, so a
      // list that wraps another type causes an InvalidCastException rather than a converted zi.
      set { 
        try {
          obj.l(value == null ? null : (sbx220w.mD)(value.GetUnderlyingObject()));
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxException(ee);
        }
      }
    }


    /// <summary>
    /// Provides access to external signing and DC parameters.
    
    /// </summary>    
    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Category("PGPReader")]
    public ExternalCrypto ExternalCrypto { 
      // Read-only; each read wraps the engine's current object in a new ExternalCrypto, or returns
      // null.
      get { 
        try {
          sbx220w.QOQ retVal = obj.Y();
          return (retVal == null) ? null : new ExternalCrypto(retVal);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      } 
    }

    /// <summary>
    /// Follows the ShouldSerialize-property convention of the component model; returning false
    /// keeps the designer from writing this property into generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
        return false;
    }
    

    
    /// <summary>
    /// Contains signatures that were included in the protected message.
    
    /// </summary>    
    [Description("Contains signatures that were included in the protected message.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("PGPReader")]
    public PGPSignatureList Signatures { 
      // Read-only list rebuilt on every read. The second constructor argument is true here, while
      // the key lists pass false.
      get { 
        try {
          sbx220w.Er retVal = obj.M();
          return (retVal == null) ? null : new PGPSignatureList(retVal, true, 0);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxException(ee);
        }
      } 
    }
    
    /// <summary>
    /// A collection of keys to be used for signature verification.
    
    /// </summary>    
    [Description("A collection of keys to be used for signature verification.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Category("PGPReader")]
    [Browsable(false)]
    public PGPKeyList VerifyingKeys { 
      // Mirrors DecryptingKeys with a different getter and setter on obj, including the cast to
      // sbx220w.mD and the null pass-through.
      get { 
        try {
          sbx220w.mD retVal = obj.H();
          return (retVal == null) ? null : new PGPKeyList(retVal, false, 0);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxException(ee);
        }

      }
      set { 
        try {
          obj.J(value == null ? null : (sbx220w.mD)(value.GetUnderlyingObject()));
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxException(ee);
        }
      }
    }

    
    /// <summary>
    /// Indicates if the processed message had been base64-armored.
    
    /// </summary>    
    [DefaultValue(false)]
    [Description("Indicates if the processed message had been base64-armored.")]
    [Category("PGPReader")]
    [ReadOnly(true)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool Armored { 
      // Read-only flag taken straight from obj; it has no setter.
      get { 
        try {
          return obj.W();
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      } 
    }
    
    /// <summary>
    /// Indicates if the processed message had been compressed.
    
    /// </summary>    
    [DefaultValue(false)]
    [Category("PGPReader")]
    [Browsable(false)]
    [Description("Indicates if the processed message had been compressed.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public bool Compressed { 
      get { 
        try {
          return obj.a();
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      } 
    }
    
    /// <summary>
    /// Use this property to pass the original signed data to component in the byte array form.
    
    /// </summary>    
    [Category("PGPReader")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Use this property to pass the original signed data to component in the byte array form.")]
    public byte[] DataBytes { 
      // The getter returns obj's array as it is. The setter hands obj a clone, so changes the
      // caller makes to the array after assigning it do not reach obj; null is passed as null.
      get { 
        try {
          return obj.Z();
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      set { 
        try {
          obj.n(value == null ? null : (byte[])(value.Clone()));
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// The name of the file containing the original signed data.
    
    /// </summary>    
    [DefaultValue("")]
    [Category("PGPReader")]
    [Description("The name of the file containing the original signed data.")]
    [Browsable(true)]
    public string DataFile {
      get { 
        try {
          return obj.cp();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      set { 
        try {
          // This is the call the constructor made with an empty string to start this setting.
          obj.C(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// A stream containing the originally signed data.
    
    /// </summary>    
    [DefaultValue(null)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Description("A stream containing the originally signed data.")]
    [Browsable(false)]
    [Category("PGPReader")]
    public System.IO.Stream DataStream { 
      get { 
        try {
          return obj.cc();
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      set { 
        try {
          obj.R(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Reserved.
    
    /// </summary>    
    [DefaultValue(false)]
    [Category("PGPReader")]
    [Description("Reserved.")]
    [Browsable(true)]
    public bool FIPSMode {
      // The getter and setter use obj.d without and with a bool argument. InputFile uses the
      // string overload, so the argument type decides which setting changes: obj.d(true) sets this
      // flag and obj.d("a") sets InputFile.
      get { 
        try {
          return obj.d();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      set { 
        try {
          obj.d(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Use this property to pass the input to component in the byte array form.
    
    /// </summary>    
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the input to component in the byte array form.")]
    [Browsable(false)]
    [Category("PGPReader")]
    public byte[] InputBytes { 
      get { 
        try {
          return obj.cK();
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      // As with DataBytes, the setter stores a clone, so later changes to the caller's array are
      // not seen.
      set { 
        try {
          obj.E(value == null ? null : (byte[])(value.Clone()));
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Provides a filename of a file to process.
    
    /// </summary>    
    [DefaultValue("")]
    [Description("Provides a filename of a file to process.")]
    [Category("PGPReader")]
    [Browsable(true)]
    public string InputFile {
      get { 
        try {
          return obj.cV();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      // Uses the string overload of obj.d, which is separate from FIPSMode's bool overload.
      set { 
        try {
          obj.d(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// A stream containing the input to process.
    
    /// </summary>    
    [DefaultValue(null)]
    [Description("A stream containing the input to process.")]
    [Category("PGPReader")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public System.IO.Stream InputStream {
      get { 
        try {
          return obj.cj();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      set { 
        try {
          obj.a(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Specifies a passphrase for the decryption key.
    
    /// </summary>    
    [Category("PGPReader")]
    [Description("Specifies a passphrase for the decryption key.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string KeyPassphrase {
      get { 
        try {
          return obj.U();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      // Setter is obj.t with a string argument; Profile's getter is obj.t with none, so the two
      // calls are not interchangeable.
      set { 
        try {
          obj.t(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Use this property to read the output the component object has produced.
    
    /// </summary>    
    [ReadOnly(true)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    [Browsable(false)]
    [Category("PGPReader")]
    public byte[] OutputBytes {
      // Read-only; unlike the input setters, no copy is made here, and obj's array is returned
      // directly.
      get { 
        try {
          return obj.cH();
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// The file where the encrypted and/or signed data will be saved.
    
    /// </summary>    
    [DefaultValue("")]
    [Browsable(true)]
    [Description("The file where the encrypted and/or signed data will be saved.")]
    [Category("PGPReader")]
    public string OutputFile {
      get { 
        try {
          return obj.cU();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      // obj.Z with a string sets this file name, while obj.Z with no argument is the DataBytes
      // getter.
      set { 
        try {
          obj.Z(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// The stream where the encrypted and/or signed data will be saved.
    
    /// </summary>    
    [Description("The stream where the encrypted and/or signed data will be saved.")]
    [DefaultValue(null)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("PGPReader")]
    public System.IO.Stream OutputStream {
      get { 
        try {
          return obj.cg();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      set { 
        try {
          obj.su(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Specifies a message decryption password.
    
    /// </summary>    
    [Category("PGPReader")]
    [Description("Specifies a message decryption password.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Passphrase {
      get { 
        try {
          return obj.g();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      // obj.Q with a string stores the passphrase; ProcessedLength reads obj.Q with no argument.
      set { 
        try {
          obj.Q(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Reports the number of bytes processed.
    
    /// </summary>    
    [DefaultValue(0L)]
    [Browsable(false)]
    [Category("PGPReader")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Description("Reports the number of bytes processed.")]
    [ReadOnly(true)]
    public long ProcessedLength {
      // Read-only count from obj. The name suggests bytes, but nothing in this class checks or
      // resets it.
      get { 
        try {
          return obj.Q();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }

    
    /// <summary>
    /// Specifies a pre-defined profile to apply when creating the signature.
    
    /// </summary>    
    [DefaultValue("")]
    [Category("PGPReader")]
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [Browsable(true)]
    public string Profile {
      get { 
        try {
          return obj.t();
        } 
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
      // obj.O with a string sets the profile, and obj.O with no argument is what SyncRoot returns;
      // an argument dropped or added here would change a different member.
      set { 
        try {
          obj.O(value);
        }
        catch (sbx220w.zi ee) {
          throw new SecureBlackboxPgpreaderException(ee);
        }
      }
    }
    #endregion Properties
    #region Methods
    /// <summary>
    /// First runs the one-time license call if no constructor path did. "NodeID" is matched exactly
    /// and case-sensitively and answered by sbx220w.r.A() without reaching obj, so "nodeid" is
    /// forwarded to obj like any other string. zi errors are converted.
    /// </summary>
    public string Config(string configurationString) {
      if (!(rtk_pass)) { sbx220w.f.L(517, typeof(nsoftware.SecureBlackbox.Pgpreader), rtk); rtk_pass = true; }
      
      if (configurationString == "NodeID") {
        return sbx220w.r.A();
      }
      
      try { 
      return ((sbx220w.zp)(obj)).S(configurationString);
      }
      catch (sbx220w.zi e) { 
        throw new SecureBlackboxPgpreaderException(e);
      }
    
    }
    /// <summary>
    /// Takes no arguments, so inputs, outputs, keys and passphrases have to be set through the
    /// properties first. Any Fire method called while obj.cs runs reaches handlers before this
    /// returns.
    /// </summary>
    public void DecryptAndVerify() {
      if (!(rtk_pass)) { sbx220w.f.L(517, typeof(nsoftware.SecureBlackbox.Pgpreader), rtk); rtk_pass = true; }
      
      try { 
      obj.cs();
      }
      catch (sbx220w.zi e) { 
        throw new SecureBlackboxPgpreaderException(e);
      }
    
    }
    /// <summary>
    /// Forwards both strings to obj and returns obj's reply, after the same one-time license step.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
      if (!(rtk_pass)) { sbx220w.f.L(517, typeof(nsoftware.SecureBlackbox.Pgpreader), rtk); rtk_pass = true; }
      
      try { 
      return obj.kA(actionID, actionParams);
      }
      catch (sbx220w.zi e) { 
        throw new SecureBlackboxPgpreaderException(e);
      }
    
    }
    /// <summary>
    /// Like DecryptAndVerify, reads everything it needs from the properties set earlier and
    /// converts zi errors into SecureBlackboxPgpreaderException.
    /// </summary>
    public void VerifyDetached() {
      if (!(rtk_pass)) { sbx220w.f.L(517, typeof(nsoftware.SecureBlackbox.Pgpreader), rtk); rtk_pass = true; }
      
      try { 
      obj.cQ();
      }
      catch (sbx220w.zi e) { 
        throw new SecureBlackboxPgpreaderException(e);
      }
    
    }
    #endregion Methods

    /// <summary>
    /// Handler signatures for the events above. The Fire methods always pass this component as
    /// sender and the matching args class as e.
    /// </summary>
    public delegate void OnEncryptionInfoHandler (object sender, PgpreaderEncryptionInfoEventArgs e);
    public delegate void OnErrorHandler (object sender, PgpreaderErrorEventArgs e);
    public delegate void OnExternalDecryptHandler (object sender, PgpreaderExternalDecryptEventArgs e);
    public delegate void OnFileExtractionFinishHandler (object sender, PgpreaderFileExtractionFinishEventArgs e);
    public delegate void OnFileExtractionStartHandler (object sender, PgpreaderFileExtractionStartEventArgs e);
    public delegate void OnKeyPassphraseNeededHandler (object sender, PgpreaderKeyPassphraseNeededEventArgs e);
    public delegate void OnMultipleFilesFoundHandler (object sender, PgpreaderMultipleFilesFoundEventArgs e);
    public delegate void OnNotificationHandler (object sender, PgpreaderNotificationEventArgs e);
    public delegate void OnPassphraseNeededHandler (object sender, PgpreaderPassphraseNeededEventArgs e);
    public delegate void OnProgressHandler (object sender, PgpreaderProgressEventArgs e);
    public delegate void OnSignedHandler (object sender, PgpreaderSignedEventArgs e);
    public delegate void OnSupercoreInterceptHandler (object sender, PgpreaderSupercoreInterceptEventArgs e);
  }
}
namespace nsoftware.SecureBlackbox {
  #region EventArg Classes
  /// <summary>Provides data for the SupercoreIntercept event of the Pgpreader class.</summary>
  public class PgpreaderSupercoreInterceptEventArgs:EventArgs {
    /// <summary>
    /// Helper object that carries the Charset value. Each args class below repeats this shape: a
    /// wrapping constructor, a write-only Charset, a parameterless constructor, and public
    /// underscore fields that the Fire method fills and, for in/out events, reads back.
    /// </summary>
    internal sbx220w.U _args;
    /// <summary>
    /// Wraps an existing sbx220w.U and calls R() on it; the Fire methods use the parameterless
    /// constructor instead.
    /// </summary>
    internal PgpreaderSupercoreInterceptEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    /// <summary>
    /// Write-only: the value goes into _args, and nothing in this class reads it back.
    /// </summary>
    internal string Charset { set { _args.Charset = value; } }
    /// <summary>
    /// Used by FireSupercoreIntercept, which then copies the operation id, id and object into the
    /// fields below.
    /// </summary>
    internal PgpreaderSupercoreInterceptEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public int _opId;
    /// <summary>For internal use.</summary>
    public string _id;
    /// <summary>For internal use.</summary>
    public System.Object _obj;
    
  }
  /// <summary>Provides data for the EncryptionInfo event of the Pgpreader class.</summary>
  public class PgpreaderEncryptionInfoEventArgs:EventArgs {
    internal sbx220w.U _args;
    internal PgpreaderEncryptionInfoEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    /// <summary>
    /// Used by FireEncryptionInfo; none of its fields are read back afterwards.
    /// </summary>
    internal PgpreaderEncryptionInfoEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _KeyIDs;
    /// <summary>For internal use.</summary>
    public bool _IntegrityProtected;
    /// <summary>For internal use.</summary>
    public bool _PassphraseUsed;
    
  }
  /// <summary>Provides data for the Error event of the Pgpreader class.</summary>
  public class PgpreaderErrorEventArgs:EventArgs {
    /// <summary>
    /// Built by FireError and by every other Fire method's catch block; those catch blocks set
    /// _ErrorCode and _Description but not Charset.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderErrorEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderErrorEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public int _ErrorCode;
    /// <summary>For internal use.</summary>
    public string _Description;
    
  }
  /// <summary>Provides data for the ExternalDecrypt event of the Pgpreader class.</summary>
  public class PgpreaderExternalDecryptEventArgs:EventArgs {
    /// <summary>
    /// _Data is the only field here that FireExternalDecrypt reads back, and only after the handler
    /// returns normally.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderExternalDecryptEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderExternalDecryptEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _OperationId;
    /// <summary>For internal use.</summary>
    public string _Algorithm;
    /// <summary>For internal use.</summary>
    public string _Pars;
    /// <summary>For internal use.</summary>
    public string _EncryptedData;
    /// <summary>For internal use.</summary>
    public string _Data;
    
  }
  /// <summary>Provides data for the FileExtractionFinish event of the Pgpreader class.</summary>
  public class PgpreaderFileExtractionFinishEventArgs:EventArgs {
    internal sbx220w.U _args;
    internal PgpreaderFileExtractionFinishEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderFileExtractionFinishEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _Filename;
    /// <summary>For internal use.</summary>
    public string _Timestamp;
    
  }
  /// <summary>Provides data for the FileExtractionStart event of the Pgpreader class.</summary>
  public class PgpreaderFileExtractionStartEventArgs:EventArgs {
    /// <summary>
    /// _Skip is read back into skip[0] after the handler runs; _Filename and _Timestamp are only
    /// inputs.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderFileExtractionStartEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderFileExtractionStartEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _Filename;
    /// <summary>For internal use.</summary>
    public string _Timestamp;
    /// <summary>For internal use.</summary>
    public bool _Skip;
    
  }
  /// <summary>Provides data for the KeyPassphraseNeeded event of the Pgpreader class.</summary>
  public class PgpreaderKeyPassphraseNeededEventArgs:EventArgs {
    /// <summary>
    /// _Passphrase and _Skip are read back after the handler; _KeyID, _UserID and _MainKey are only
    /// inputs.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderKeyPassphraseNeededEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderKeyPassphraseNeededEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _KeyID;
    /// <summary>For internal use.</summary>
    public string _UserID;
    /// <summary>For internal use.</summary>
    public bool _MainKey;
    /// <summary>For internal use.</summary>
    public string _Passphrase;
    /// <summary>For internal use.</summary>
    public bool _Skip;
    
  }
  /// <summary>Provides data for the MultipleFilesFound event of the Pgpreader class.</summary>
  public class PgpreaderMultipleFilesFoundEventArgs:EventArgs {
    /// <summary>
    /// _Proceed goes back to the caller's proceed[0]; _TarFilename is only an input.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderMultipleFilesFoundEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderMultipleFilesFoundEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _TarFilename;
    /// <summary>For internal use.</summary>
    public bool _Proceed;
    
	}

  /// <summary>
  /// Args for the Notification event; FireNotification fills the two string fields and reads
  /// nothing back.
  /// </summary>
  public class PgpreaderNotificationEventArgs:EventArgs {
    internal sbx220w.U _args;
    internal PgpreaderNotificationEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderNotificationEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _EventID;
    /// <summary>For internal use.</summary>
    public string _EventParam;
    }

  /// <summary>Provides data for the PassphraseNeeded event of the Pgpreader class.</summary>
  public class PgpreaderPassphraseNeededEventArgs:EventArgs {
    /// <summary>
    /// Both fields are in/out: FirePassphraseNeeded seeds them from the caller's arrays and copies
    /// them back.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderPassphraseNeededEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderPassphraseNeededEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _Passphrase;
    /// <summary>For internal use.</summary>
    public bool _Skip;
    
  }
  /// <summary>Provides data for the Progress event of the Pgpreader class.</summary>
  public class PgpreaderProgressEventArgs:EventArgs {
    /// <summary>
    /// _Current and _Total are inputs only; _Cancel is the one field copied back to the caller.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderProgressEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderProgressEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public long _Current;
    /// <summary>For internal use.</summary>
    public long _Total;
    /// <summary>For internal use.</summary>
    public bool _Cancel;
    
  }
  /// <summary>Provides data for the Signed event of the Pgpreader class.</summary>
  public class PgpreaderSignedEventArgs:EventArgs {
    /// <summary>
    /// Fields are filled by FireSigned and never read back.
    /// </summary>
    internal sbx220w.U _args;
    internal PgpreaderSignedEventArgs(sbx220w.U args) {
      _args = args;
      _args.R();
    }
    internal string Charset { set { _args.Charset = value; } }
    internal PgpreaderSignedEventArgs() { 
      _args = new sbx220w.U();
    } 
    /// <summary>For internal use.</summary>
    public string _KeyIDs;
    /// <summary>For internal use.</summary>
    public int _SignatureType;
    
  }
	#endregion
}
#region UITypeEditors
namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// Editor opened from the About property in the property grid.
	/// </summary>
	public class AboutPgpreaderTypeEditor : System.Drawing.Design.UITypeEditor{

		/// <summary>
		/// Calls sbx220w.q.z with two fixed strings and returns the incoming value unchanged, so
		/// the About property is never altered by this editor.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			sbx220w.q.z("SecureBlackbox", "Pgpreader");
			return value;
		}

		/// <summary>
		/// Modal style makes the grid show a button that runs EditValue, instead of a drop-down.
		/// </summary>
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}
	}

}
#endregion
